/*
 * Checks pieces under the merge game: button sounds and login driven by string events, the
 * kept-alive MonoManager, and the bullet spawn pool. It also covers the antialiasing image effect,
 * Spine scale, shear and deform timelines, single-instance views and the slot registry. Event
 * tests dispatch enum names as strings through EventsMgr. The image-effect tests read the most
 * recent material and pass from Graphics after calling OnRenderImage directly. The Spine tests
 * build a skeleton by hand and apply timelines at chosen times and alpha values; each result
 * follows from the setup pose and the frame values.
 */
using System.Linq;
using Engine;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
    private static void Board()
    {
        Play.NewGame();
        ControlsBase<UserBaseInfoControl>.Instance.setGuideStep(6);
        Play.Load("MergerGameView");
    }

    /// <summary>
    /// The listener key is the enum value's name, and no payload is sent.
    /// </summary>
    private static void Dispatch(PUBLIC_EVENT_TYPE type)
    {
        EventsMgr.Instance.DispatchEvent(type.ToString(), null);
    }

    [Fact]
    public void ButtonEventsPlaySoundsOnTheMonoManagerOnlyWhileSoundIsOn()
    {
        Play.NewGame();
        ControlsBase<EventControl>.Instance.Init();
        GameObject mono = MonoManager.Instance.gameObject;
        // With sound off, neither click event adds an audio source.
        ControlsBase<UserBaseInfoControl>.Instance.setSoundState(false);
        Dispatch(PUBLIC_EVENT_TYPE.COMMON_BUTTON_CLICK);
        Dispatch(PUBLIC_EVENT_TYPE.COMMON_CLOSEBUTTON_CLICK);
        Assert.Empty(mono.GetComponents<AudioSource>());
        ControlsBase<UserBaseInfoControl>.Instance.setSoundState(true);
        Dispatch(PUBLIC_EVENT_TYPE.COMMON_BUTTON_CLICK);
        Dispatch(PUBLIC_EVENT_TYPE.COMMON_CLOSEBUTTON_CLICK);
        Dispatch(PUBLIC_EVENT_TYPE.COMMON_BUTTON_CLICK);
        // One source per clip (B02, B01), reused on the next click.
        AudioSource[] sources = mono.GetComponents<AudioSource>();
        // Three clicks but only two sources: the second common-button click reused its source.
        // Both play at volume 0.6.
        Assert.Equal(2, sources.Length);
        Assert.All(sources, s => Assert.Equal(0.6f, s.volume));
        // Removes the listeners so later dispatches in this process do not reach this controller.
        ControlsBase<EventControl>.Instance.RemoveEventListener();
        Play.NoException();
    }

    [Fact]
    public void LoginEventRunsTheCallbackOnceUntilDetached()
    {
        Play.NewGame();
        LoginControl login = ControlsBase<LoginControl>.Instance;
        string name = GAME_EVENT_TYPE.GAME_LOGIN.ToString();
        login.Init();
        // No callback is set yet, and the dispatch must not throw.
        EventsMgr.Instance.DispatchEvent(name, null);
        int calls = 0;
        login.LoginCallback = () => calls++;
        // Init runs a second time, yet the callback fires once per dispatch, so listeners do not
        // pile up.
        login.Init();
        EventsMgr.Instance.DispatchEvent(name, null);
        Assert.Equal(1, calls);
        // After detaching, a dispatch no longer reaches the callback.
        login.RemoveEventListener();
        EventsMgr.Instance.DispatchEvent(name, null);
        Assert.Equal(1, calls);
        Play.NoException();
    }

    [Fact]
    public void MonoManagerIsMadeOnceAndKeptAcrossASceneLoad()
    {
        Play.NewGame();
        Play.Load("Loading");
        MonoManager mono = MonoManager.Instance;
        GameObject canvas = GameObject.Find("Canvas");
        // Reloading the scene destroys the old canvas while the MonoManager object lives on as the
        // same single instance.
        Play.Load("Loading");
        Assert.True(canvas == null);
        Assert.True(mono != null);
        Assert.Same(mono, MonoManager.Instance);
        Assert.Same(mono.gameObject, GameObject.Find("MonoManager"));
        Play.NoException();
    }

    [Fact]
    public void BulletPoolReusesADespawnedBulletAndTakesACustomInstantiate()
    {
        Play.NewGame();
        Play.Load("FighterGameView");
        SpawnPool pool = PoolManager.Pools["Bullet"];
        Assert.Same(pool, ViewBase<FighterGameView>.Instance.m_BulletSpawnPool);
        // Spawned bullets are parented under the pool's transform.
        Transform bullet = pool.Spawn("bullet");
        Assert.Same(pool.transform, bullet.parent);
        // Hitting the destroy line despawns the bullet by deactivating it, and the next Spawn
        // hands back that same object.
        bullet.gameObject.SendMessage("OnTriggerEnter2D", Play.Find<Collider2D>("Canvas/FighterGameView/DestoryLine"));
        Assert.False(bullet.gameObject.activeSelf);
        Assert.Same(bullet, pool.Spawn("bullet"));
        Assert.True(bullet.gameObject.activeSelf);
        int made = 0;
        // InstantiateDelegates is static. The finally block clears it so later tests are not
        // affected.
        InstanceHandler.InstantiateDelegates = (prefab, pos, rot) => { made++; return Object.Instantiate(prefab, pos, rot); };
        try
        {
            // The first bullet is active again, so this spawn has to create a new one through the
            // custom delegate, exactly once.
            Transform second = pool.Spawn("bullet");
            Assert.Equal(1, made);
            Assert.NotSame(bullet, second);
            Assert.Same(pool.transform, second.parent);
        }
        finally
        {
            InstanceHandler.InstantiateDelegates = null;
        }
        Play.NoException();
    }

    private static AntialiasingEffect Effect()
    {
        GameObject go = new GameObject("Camera");
        go.AddComponent<Camera>();
        // Each shader is assigned by hand before the first frame, which runs the effect's start-up
        // checks.
        AntialiasingEffect aa = go.AddComponent<AntialiasingEffect>();
        aa.ssaaShader = Shader.Find("Hidden/SSAA");
        aa.dlaaShader = Shader.Find("Hidden/DLAA");
        aa.nfaaShader = Shader.Find("Hidden/NFAA");
        aa.shaderFXAAPreset2 = Shader.Find("Hidden/FXAA Preset 2");
        aa.shaderFXAAPreset3 = Shader.Find("Hidden/FXAA Preset 3");
        aa.shaderFXAAII = Shader.Find("Hidden/FXAA II");
        aa.shaderFXAAIII = Shader.Find("Hidden/FXAA III (Console)");
        EngineLoop.Frame();
        return aa;
    }

    private static Material Render(AntialiasingEffect aa, AAMode mode, RenderTexture source = null)
    {
        aa.mode = mode;
        // Seeds the last material and pass with throwaway values, so what is read back came from
        // this call. A null material means a plain copy.
        Graphics.lastMaterial = new Material(Shader.Find("none"));
        Graphics.lastPass = 9;
        aa.OnRenderImage(source ?? new RenderTexture(), new RenderTexture());
        return Graphics.lastMaterial;
    }

    [Fact]
    public void EachAntialiasingModeBlitsWithItsOwnMaterial()
    {
        Play.NewGame();
        AntialiasingEffect aa = Effect();
        // Each mode pairs with its shader and the blit pass expected with default settings. A pass
        // of −1 is Unity's all-passes value.
        var cases = new (AAMode, Shader, int)[]
        {
            (AAMode.FXAA3Console, aa.shaderFXAAIII, -1), (AAMode.FXAA2, aa.shaderFXAAII, -1),
            (AAMode.FXAA1PresetA, aa.shaderFXAAPreset2, -1), (AAMode.FXAA1PresetB, aa.shaderFXAAPreset3, -1),
            (AAMode.NFAA, aa.nfaaShader, 0), (AAMode.SSAA, aa.ssaaShader, -1), (AAMode.DLAA, aa.dlaaShader, 1),
        };
        foreach ((AAMode mode, Shader shader, int pass) in cases)
        {
            Material material = Render(aa, mode);
            Assert.Same(shader, material.shader);
            Assert.Equal(pass, Graphics.lastPass);
            // A second render returns the same material, so materials are made once per mode and
            // reused.
            Assert.Same(material, Render(aa, mode));
        }
        // The FXAA3 material takes the effect's edge threshold.
        Assert.Equal(aa.edgeThreshold, Render(aa, AAMode.FXAA3Console).GetFloat("_EdgeThreshold"));
        aa.dlaaSharp = true;
        aa.showGeneratedNormals = true;
        Render(aa, AAMode.DLAA);
        // Sharp DLAA uses pass 2 instead of 1. Showing generated normals moves NFAA from pass 0 to
        // 1.
        Assert.Equal(2, Graphics.lastPass);
        Assert.Equal(aa.blurRadius, Render(aa, AAMode.NFAA).GetFloat("_BlurRadius"));
        Assert.Equal(1, Graphics.lastPass);
        RenderTexture source = new RenderTexture { anisoLevel = 2 };
        Render(aa, AAMode.FXAA1PresetA, source);
        // FXAA1 rendering sets the source texture's anisotropic level to 0.
        Assert.Equal(0, source.anisoLevel);
        Play.NoException();
    }

    [Fact]
    public void AntialiasingCopiesPlainlyWhenAShaderIsMissingOrUnsupported()
    {
        Play.NewGame();
        AntialiasingEffect aa = Effect();
        // A DLAA shader the device cannot run makes the effect copy plainly with pass −1, with no
        // material.
        aa.dlaaShader.isSupported = false;
        Assert.True(Render(aa, AAMode.DLAA) == null);
        Assert.Equal(-1, Graphics.lastPass);
        aa.nfaaShader = null;
        Assert.True(Render(aa, AAMode.NFAA) == null);
        // A missing NFAA shader affects only NFAA. FXAA2 still renders and the effect stays
        // enabled.
        Assert.True(Render(aa, AAMode.FXAA2) != null);
        Assert.True(aa.enabled);
        // Without a supported SSAA shader the whole effect turns off, whatever the mode.
        aa.ssaaShader.isSupported = false;
        Assert.True(Render(aa, AAMode.FXAA2) == null);
        Assert.False(aa.enabled);
        Play.NoException();
    }

    [Fact]
    public void ScaleAndShearTimelinesKeyFromTheSetupPose()
    {
        // Setup pose scale is (2, 1) and shear (10, 0). Timeline frames are (time, x, y).
        BoneData data = new BoneData { scaleX = 2, shearX = 10 };
        Skeleton skeleton = new Skeleton();
        skeleton.bones.Add(new Bone(data));
        Bone bone = skeleton.bones.Items[0];
        ScaleTimeline scale = new ScaleTimeline(3);
        scale.SetFrame(0, 1, 1, 1);
        scale.SetFrame(1, 2, 2, 1);
        scale.SetFrame(2, 3, 4, 3);
        // Halfway between the frames at 2 and 3 gives (3, 2). Scale multiplies the setup (2, 1),
        // so the bone gets (6, 2).
        scale.Apply(skeleton, 0, 2.5f, null, 1);
        Assert.Equal((6f, 2f), (bone.scaleX, bone.scaleY));
        // Before the first frame the timeline changes nothing, so the bone keeps (6, 2).
        scale.Apply(skeleton, 0, 0.5f, null, 1);
        Assert.Equal((6f, 2f), (bone.scaleX, bone.scaleY));
        skeleton.bones.Items[0] = bone = new Bone(data);
        // Past the last frame the target is (4 × 2, 3 × 1) = (8, 3). Alpha 0.5 mixes halfway from
        // the setup (2, 1), giving (5, 2).
        scale.Apply(skeleton, 0, 5, null, 0.5f);
        Assert.Equal((5f, 2f), (bone.scaleX, bone.scaleY));

        ShearTimeline shear = new ShearTimeline(2);
        shear.SetFrame(0, 1, 4, 0);
        shear.SetFrame(1, 2, 20, -4);
        // Before the first frame the shear stays at the setup (10, 0).
        shear.Apply(skeleton, 0, 0.5f, null, 1);
        Assert.Equal((10f, 0f), (bone.shearX, bone.shearY));
        // A quarter of the way from (4, 0) to (20, −4) gives (8, −1). Shear adds to the setup, so
        // (18, −1).
        shear.Apply(skeleton, 0, 1.25f, null, 1);
        Assert.Equal((18f, -1f), (bone.shearX, bone.shearY));
        skeleton.bones.Items[0] = bone = new Bone(data);
        // The target past the end is (10 + 20, −4) = (30, −4). Alpha 0.5 from (10, 0) gives (20,
        // −2).
        shear.Apply(skeleton, 0, 5, null, 0.5f);
        Assert.Equal((20f, -2f), (bone.shearX, bone.shearY));
    }

    [Fact]
    public void DeformTimelineMixesTheVerticesOfItsOwnAttachment()
    {
        VertexAttachment own = new VertexAttachment();
        Slot slot = new Slot { attachment = new VertexAttachment() };
        Skeleton skeleton = new Skeleton();
        skeleton.slots.Add(slot);
        DeformTimeline deform = new DeformTimeline(2) { Attachment = own };
        deform.SetFrame(0, 1, new float[] { 0, 0 });
        deform.SetFrame(1, 2, new float[] { 10, 20 });
        System.Func<float[]> vertices = () => slot.attachmentVertices.Items.Take(slot.attachmentVertices.Count).ToArray();
        // The slot shows another attachment than the timeline's, so no vertices are written.
        deform.Apply(skeleton, 0, 1.5f, null, 1);
        Assert.Empty(vertices());
        slot.attachment = own;
        // Before the first frame nothing is written either.
        deform.Apply(skeleton, 0, 0.5f, null, 1);
        Assert.Empty(vertices());
        // Unset vertices are not mixed: alpha counts as 1.
        deform.Apply(skeleton, 0, 1.5f, null, 0.5f);
        // Halfway between {0, 0} and {10, 20} gives {5, 10}.
        Assert.Equal(new float[] { 5, 10 }, vertices());
        deform.Apply(skeleton, 0, 3, null, 0.5f);
        // Past the end the target is {10, 20}. Alpha 0.5 from {5, 10} gives {7.5, 15}.
        Assert.Equal(new float[] { 7.5f, 15 }, vertices());
        deform.Apply(skeleton, 0, 1.25f, null, 0.5f);
        // At 1.25 the target is {2.5, 5}. Halfway from {7.5, 15} gives {5, 10}.
        Assert.Equal(new float[] { 5, 10 }, vertices());
        deform.Apply(skeleton, 0, 2, null, 1);
        // At alpha 1 the frame values replace the vertices outright.
        Assert.Equal(new float[] { 10, 20 }, vertices());
    }

    [Fact]
    public void OpenViewKeepsOneInstanceOfAView()
    {
        Play.NewGame();
        ViewBase<LoadingView>.OpenView("Prefab/Loading/Loading");
        LoadingView view = ViewBase<LoadingView>.Instance;
        Assert.True(view != null);
        Assert.Equal("Loading(Clone)", view.name);
        view.gameObject.SetActive(false);
        // Opening a view that exists reactivates the same instance instead of loading the prefab
        // again.
        ViewBase<LoadingView>.OpenView("Prefab/Loading/Loading");
        Assert.True(view.gameObject.activeSelf);
        Assert.Same(view, ViewBase<LoadingView>.Instance);
        GameObject second = new GameObject("Second");
        second.AddComponent<LoadingView>();
        EngineLoop.Frame();
        // A second LoadingView component has its GameObject destroyed within a frame, and the
        // first remains the instance.
        Assert.True(second == null);
        Assert.Same(view, ViewBase<LoadingView>.Instance);
        Assert.Contains("Can't have two instances of a view", Play.Console.ToString());
    }

    [Fact]
    public void BoardRegistersItsOpenSlotsAfreshOnEachLoad()
    {
        Board();
        CarParkControl park = ControlsBase<CarParkControl>.Instance;
        ParkSpace first = Play.Find<ParkSpace>("Canvas/MergerGameView/Park/park1");
        // The board registers its six open slots.
        Assert.Equal(6, park.GetAllParkSpaceObj().Count);
        // Reloading destroys the old slots. The registry now points at the new park1 and still
        // holds six entries, so entries are replaced, not appended.
        Play.Load("MergerGameView");
        Assert.True(first == null);
        Assert.Same(Play.Find<ParkSpace>("Canvas/MergerGameView/Park/park1"), park.GetParkSpaceObj(1));
        Assert.Equal(6, park.GetAllParkSpaceObj().Count);
        Play.NoException();
    }

}
