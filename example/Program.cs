// The host's part: starts the engine stand-in, loads the first scene and plays the player's input
// from commands read on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Start must run before Run: it installs the scene builder and loads the first scene, and Run
    /// then reads commands from the console until input ends.
    /// </summary>
    public static void Main()
    {
        Start();
        Run(Console.In, Console.Out);
    }

    /// <summary>Loads the first scene, as the engine does when the game starts.</summary>
    public static void Start()
    {
        // The handler is attached before the load so that the Loading scene is built when it
        // loads, and one frame then lets the engine carry out the pending load.
        Scenes.Install();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Loading");
        EngineLoop.Frame();
    }

    /// <summary>
    /// Each line is split on spaces into a command and its words, and blank lines are skipped. The
    /// loop ends on end of input, on a quit line, or once the game has asked to quit. A failing
    /// command is printed as '! ' with its message, and reading goes on.
    /// </summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // Dialogs that were open before the command are remembered, so only the ones it opened
            // are printed, each as '+ name: texts'. A dialog that the command closed prints
            // nothing.
            List<GameObject> before = Dialogs();
            try
            {
                Execute(words, output);
            }
            catch (Exception e)
            {
                output.WriteLine("! " + e.Message);
            }
            foreach (GameObject dialog in Dialogs().Where(d => !before.Contains(d)))
            {
                output.WriteLine("+ " + dialog.name + Texts(dialog));
            }
        }
    }

    /// <summary>
    /// Commands that change the game fall through to one extra frame, so that queued destroys,
    /// pending starts and scene loads take effect before the next command. The wait, ad and show
    /// commands return before that frame. A missing word throws IndexOutOfRangeException, which Run
    /// prints.
    /// </summary>
    public static void Execute(string[] words, TextWriter output)
    {
        switch (words[0])
        {
            case "wait":
                // For example, wait 1 runs Math.Ceiling(1 / 0.02 - 0.0001) = 50 frames of 0.02
                // seconds each.
                EngineLoop.Run(float.Parse(words[1]));
                return;
            case "click":
                Click(words[1], words[2], words.Skip(3).ToArray());
                break;
            case "press":
                Find(words[1]).GetComponent<Button>().onClick.Invoke();
                break;
            case "close":
                UnityEngine.Object.Destroy(Find(words[1]));
                break;
            case "drag":
                Drag(int.Parse(words[1]), words[2]);
                break;
            case "tap":
                // A tap is a touch down and a touch up on the same slot, with no drag in between.
                ParkSpace slot = ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[int.Parse(words[1])];
                slot.OnTouchDown();
                slot.OnTouchUp();
                break;
            case "hit":
                Hit();
                break;
            case "send":
                Send(words[1], words[2], words.Length > 3 ? words[3] : null);
                break;
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]));
                break;
            case "key":
                // The key is named as in the KeyCode enum. It counts as released only during the
                // frame that follows, because each frame clears the released keys at its end.
                Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "ad":
                // Any word other than watch makes later ads end unwatched.
                AndroidJavaObject.adFinishes = words[1] == "watch";
                return;
            case "show":
                Show(words.Length > 1 ? Find(words[1]) : null, output);
                return;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
        EngineLoop.Frame();
    }

    /// <summary>A public method of the live script of that type, as a button wired to it.</summary>
    public static object Click(string typeName, string method, params string[] args)
    {
        // The type is looked up by its full name in the game's assembly. FindObjectOfType is
        // called through reflection because the type is only known as a string.
        Type type = typeof(MergerGameView).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
        object target = typeof(UnityEngine.Object).GetMethod("FindObjectOfType", Type.EmptyTypes).MakeGenericMethod(type).Invoke(null, null);
        if (target == null || target.Equals(null))
        {
            throw new ArgumentException("no live " + typeName);
        }
        // The first public method with that name and argument count is taken; if there is none,
        // First throws InvalidOperationException.
        MethodInfo info = type.GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length);
        object[] values = info.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray();
        string button;
        // The key is the type, the method, and each converted argument after a space. For example,
        // click SignView ClickSign true converts the argument to the bool True, giving the key
        // SignView.ClickSign True, so the call is refused while the m_DoubleBtn object is
        // inactive. Calls with no entry in Scenes.Buttons are not checked.
        if (Scenes.Buttons.TryGetValue(typeName + "." + method + string.Concat(values.Select(v => " " + v)), out button)
            && !((GameObject)type.GetField(button).GetValue(target)).activeInHierarchy)
        {
            throw new ArgumentException("the button " + button + " is hidden");
        }
        return info.Invoke(target, values);
    }

    /// <summary>The plane in slot from onto slot to or the recycle bin, in the event system's order.</summary>
    public static void Drag(int from, string to)
    {
        PointerEventData data = new PointerEventData();
        ParkSpace slot = ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[from];
        Car car = ControlsBase<CarControl>.Instance.m_dictCarObj[slot.m_CarId];
        slot.OnTouchDown();
        car.OnBeginDrag(data);
        car.OnDrag(data);
        slot.OnTouchUp();
        // The to argument is either recycle or a slot number; anything else throws FormatException
        // from int.Parse.
        IDropHandler target = to == "recycle"
            ? ViewBase<MergerGameView>.Instance.m_Recycl.GetComponent<Recycl>()
            : ControlsBase<CarParkControl>.Instance.m_dictParkSpaceObj[int.Parse(to)];
        target.OnDrop(data);
        car.OnEndDrag(data);
    }

    /// <summary>Each live bullet meets a live ball.</summary>
    public static void Hit()
    {
        foreach (Bullet bullet in ViewBase<FighterGameView>.Instance.m_BulletParent.GetComponentsInChildren<Bullet>())
        {
            // The ball list is read again for each bullet, and a bullet is left alone when no ball
            // is found.
            Ball ball = ViewBase<FighterGameView>.Instance.m_BallParent.GetComponentsInChildren<Ball>().FirstOrDefault();
            if (ball != null)
            {
                bullet.gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
            }
        }
    }

    /// <summary>An engine message to the object at path, with the other object's collider.</summary>
    public static void Send(string path, string message, string other)
    {
        Collider2D collider = other == null ? null : Find(other).GetComponent<Collider2D>();
        // OnCollisionEnter2D always receives a Collision2D, which wraps a null collider when no
        // other object is named. Other messages receive the collider, or no argument at all.
        if (message == "OnCollisionEnter2D")
        {
            Find(path).SendMessage(message, new Collision2D(collider));
        }
        else if (collider != null)
        {
            Find(path).SendMessage(message, collider);
        }
        else
        {
            Find(path).SendMessage(message);
        }
    }

    /// <summary>Live objects with their texts and sprite names; objects that show nothing are left out.</summary>
    public static void Show(GameObject root, TextWriter output)
    {
        // Without a path the walk starts at the Canvas, and nothing is printed when there is no
        // Canvas.
        GameObject[] roots = root != null ? new[] { root } : new[] { GameObject.Find("Canvas") }.Where(g => g != null).ToArray();
        foreach (GameObject go in roots)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>())
            {
                Text text = t.gameObject.GetComponents<Component>().OfType<Text>().FirstOrDefault();
                Image image = t.gameObject.GetComponents<Component>().OfType<Image>().FirstOrDefault();
                AudioSource music = t.gameObject.GetComponents<Component>().OfType<AudioSource>().FirstOrDefault(a => a.loop && a.isPlaying);
                // Scripts with no namespace or in the Engine namespace are listed by type name, so
                // engine components stay out of the list.
                string scripts = string.Join(",", t.gameObject.GetComponents<Component>().OfType<MonoBehaviour>().Select(m => m.GetType()).Where(s => s.Namespace == null || s.Namespace == "Engine").Select(s => s.Name));
                string shown = (scripts.Length > 0 ? " [" + scripts + "]" : "")
                    + (text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : "")
                    + (image != null && image.sprite != null ? " <" + image.sprite.name + ">" : "")
                    + (music != null ? " playing " + music.clip.name : "");
                // An object with nothing to show is skipped, but its children are still visited,
                // since the loop covers the whole subtree.
                if (shown.Length > 0)
                {
                    output.WriteLine(Path(t) + shown);
                }
            }
        }
    }

    /// <summary>
    /// Dialogs are active direct children of the Canvas whose names end in (Clone), that is,
    /// objects instantiated there. Without a Canvas the list is empty.
    /// </summary>
    private static List<GameObject> Dialogs()
    {
        GameObject canvas = GameObject.Find("Canvas");
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; canvas != null && i < canvas.transform.childCount; i++)
        {
            GameObject child = canvas.transform.GetChild(i).gameObject;
            if (child.activeSelf && child.name.EndsWith("(Clone)"))
            {
                list.Add(child);
            }
        }
        return list;
    }

    private static string Texts(GameObject go)
    {
        // Non-empty texts of the dialog and its children are joined with ' | '. For example, the
        // texts Sign, empty and OK give ': Sign | OK', and no texts give an empty string.
        string texts = string.Join(" | ", go.GetComponentsInChildren<Text>().Select(t => t.text).Where(s => !string.IsNullOrEmpty(s)));
        return texts.Length > 0 ? ": " + texts : "";
    }

    private static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    private static GameObject Find(string path)
    {
        // GameObject.Find gives null when no active object has that path; the exception turns this
        // into a message that Run prints.
        return GameObject.Find(path) ?? throw new ArgumentException("no live object " + path);
    }
}
