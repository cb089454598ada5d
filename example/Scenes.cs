// The host's part: scenes are not written, so each scene's objects that the scripts need are built
// here when the engine stand-in loads it.
using System.Collections.Generic;
using Engine;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>The dialog buttons the editor wires to a view's method (with its arguments): the view's field holding each.</summary>
    public static readonly Dictionary<string, string> Buttons = new Dictionary<string, string>
    {
        { "SignView.ClickSign False", "m_SignBtn" },
        { "SignView.ClickSign True", "m_DoubleBtn" },
    };

    public static void Install()
    {
        // Removing the handler first keeps it attached only once, so calling Install again does
        // not build each scene twice.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= Loaded;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += Loaded;
    }

    private static void Loaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        Build(scene.name);
    }

    /// <summary>Builds the scene inactive, then activates it so every script wakes with its fields set.</summary>
    public static void Build(string name)
    {
        // Each load builds a new root named Canvas, which Program finds by that name, and every
        // scene gets an AndroidHelper.
        GameObject canvas = new GameObject("Canvas");
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        Child(canvas, "AndroidHelper").AddComponent<AndroidHelper>();

        if (name == "Loading")
        {
            Child(canvas, "LoadingView").AddComponent<LoadingView>();
        }
        else if (name == "MergerGameView")
        {
            GameObject view = Child(canvas, "MergerGameView");
            MergerGameView merger = view.AddComponent<MergerGameView>();
            GameObject park = Child(view, "Park");
            // There are twelve slots named park1 to park12, so array index i holds slot i + 1.
            merger.m_CarPark = new GameObject[12];
            for (int i = 0; i < merger.m_CarPark.Length; i++)
            {
                merger.m_CarPark[i] = Child(park, "park" + (i + 1));
                merger.m_CarPark[i].AddComponent<ParkSpace>();
            }
            GameObject recycl = Child(view, "Recycl");
            // m_Recycl holds the Image, and the Recycl script sits beside it on the same object,
            // where Program.Drag finds it with GetComponent.
            merger.m_Recycl = recycl.AddComponent<Image>();
            recycl.AddComponent<Recycl>();
            merger.m_Shrink = Child(view, "Shrink");
            GameObject menu = Child(view, "ShrinkView");
            menu.AddComponent<Image>();
            Child(menu, "background");
            merger.m_MenuBtn = Child(view, "m_MenuBtn").AddComponent<Button>();
            // The menu button's listener is ShrinkView.ClickMenu on the ShrinkView object, so
            // pressing m_MenuBtn runs it the way a real click would.
            merger.m_MenuBtn.onClick.AddListener(menu.AddComponent<ShrinkView>().ClickMenu);
        }
        else if (name == "FighterGameView")
        {
            GameObject view = Child(canvas, "FighterGameView");
            FighterGameView fighter = view.AddComponent<FighterGameView>();
            fighter.m_BulletParent = Pool(view, "Bullet", "Prefab/Bullet/bullet");
            fighter.m_BallParent = Pool(view, "Ball", "Prefab/Ball/ball");
            fighter.m_GoldParent = Child(view, "Gold").transform;
            fighter.m_LvUpView = new GameObject[3];
            fighter.m_PropState = new GameObject[3];
            // The three level-up views and prop states are named with the suffixes 0 to 2.
            for (int i = 0; i < 3; i++)
            {
                fighter.m_LvUpView[i] = Child(view, "LvUpView" + i);
                fighter.m_PropState[i] = Child(view, "PropState" + i);
            }
            // The gun is instantiated from the prefab under the view, so it is named Gun(Clone).
            // Because it is not a direct child of the Canvas, Program does not report it as a
            // dialog.
            fighter.m_Gun = Object.Instantiate(Resources.Load<GameObject>("Prefab/Gun/Gun"), view.transform);
            Child(view, "PlatformBox").AddComponent<Collider2D>();
            Child(view, "DestoryLine").AddComponent<Collider2D>();
            GameObject reset = Child(view, "ResetBall");
            reset.AddComponent<Collider2D>();
            reset.AddComponent<ResetBall>();
            GameObject score = Child(view, "m_TxtScore");
            fighter.m_TxtScore = score.AddComponent<Text>();
            score.AddComponent<ChangeTextColor>();
        }

        canvas.SetActive(true);
    }

    /// <summary>
    /// Pool makes a child holding a SpawnPool whose only prefab is the loaded resource, and returns
    /// that child's transform for the parent field. A missing resource throws
    /// NullReferenceException on .transform.
    /// </summary>
    private static Transform Pool(GameObject parent, string name, string prefab)
    {
        GameObject pool = Child(parent, name);
        pool.AddComponent<SpawnPool>().m_Prefabs = new Transform[] { Resources.Load<GameObject>(prefab).transform };
        return pool.transform;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        // Passing false for worldPositionStays keeps the new object's local position, rotation and
        // scale as they are under the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
