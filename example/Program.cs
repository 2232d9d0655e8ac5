// The host's part, which Unity plays in the real game: builds the four scenes in code with the
// engine stand-in of stubs/, runs frames, and turns typed commands into mouse and key input.
// Art and sound are blank placeholders: named sprites and clips.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public const float FrameLength = 1f / 30f;

    // The scene loaded last.
    public static string scene;

    public static void Main()
    {
        Start();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    /// <summary>
    /// The builders must be in Engine.scenes before any load, because Engine.Frame looks up the
    /// pending scene's builder by name at the end of a frame. The frame that follows lets
    /// Engine.Frame perform any load still pending at its end.
    /// </summary>
    public static void Start()
    {
        register("Scenes/MainMenu", buildMainMenu);
        register("Scenes/Tutorial", buildTutorial);
        register("Scenes/Game", buildGame);
        register("Scenes/GameOver", buildGameOver);
        SceneManager.LoadScene("Scenes/MainMenu");
        frame();
    }

    /// <summary>
    /// Splits at the first space only, so the argument keeps its own spaces: "click Main Camera"
    /// gives the word click and the name Main Camera, and a blank line gives an empty word that
    /// does nothing. A command that fails prints why and runs no frame, and look only prints.
    /// </summary>
    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "click":
                click(argument);
                break;
            case "hover":
                // Only moves the mouse, without pressing, and runs one frame so that Update sees
                // the new Input.mousePosition.
                GameObject target = find(argument);
                if (target != null)
                {
                    Input.mousePosition = screenPoint(target);
                    frame();
                }
                break;
            case "type":
                // FindObjectOfType gives the first InputField on an active object in scene order,
                // so with several fields only that one is filled, and the argument replaces its
                // text.
                InputField field = Object.FindObjectOfType<InputField>();
                if (field == null)
                {
                    System.Console.WriteLine("There is no input field here");
                    return;
                }
                field.text = argument;
                frame();
                break;
            case "key":
                if (argument != "return")
                {
                    System.Console.WriteLine("Unknown key: " + argument);
                    return;
                }
                // Held for this one frame only, because frame() puts keyHeld back to None, so
                // Input.GetKey(KeyCode.Return) is true during exactly one Update pass.
                Input.keyHeld = KeyCode.Return;
                frame();
                break;
            case "wait":
                float seconds;
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    System.Console.WriteLine("Not a number of seconds: " + argument);
                    return;
                }
                // The count is the rounded quotient of seconds over FrameLength. For example, 0.1
                // gives 3 frames and 1 gives 30, while zero or a negative time runs no frame.
                for (int i = 0; i < System.Math.Round(seconds / FrameLength); i++)
                {
                    frame();
                }
                break;
            case "look":
                // Only scene roots are listed, so templates that Engine.Prefab took out of
                // Engine.roots never appear.
                foreach (GameObject root in Engine.roots.ToArray())
                {
                    look(root, string.Empty);
                }
                break;
            case "":
                break;
            default:
                System.Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    // A Button is selected and clicked, a Toggle flips, and anything else gets the mouse moved
    // onto it and the left button pressed, so that the scripts' own raycast picks it.
    private static void click(string name)
    {
        GameObject target = find(name);
        if (target == null)
        {
            return;
        }
        Button button = target.GetComponent<Button>();
        Toggle toggle = target.GetComponent<Toggle>();
        if (button != null)
        {
            // The listeners run inside Engine.Frame's input step, after pending Start calls and
            // before Update. currentSelectedGameObject is set first so that a listener asking
            // which button was pressed sees this one.
            frame(() =>
            {
                EventSystem.current.currentSelectedGameObject = target;
                button.onClick.Invoke();
            });
        }
        else if (toggle != null)
        {
            // Flipped in the same input step, between Start and Update, so that frame's Update
            // already sees the new state.
            frame(() => toggle.isOn = !toggle.isOn);
        }
        else
        {
            // The press lasts this frame only. Camera.ScreenPointToRay maps screen x, y to world
            // x, y, so a raycast from the camera passes through the object's centre and hits its
            // BoxCollider, if it has one and nothing nearer is in the way.
            Input.mousePosition = screenPoint(target);
            Input.leftButtonPressed = true;
            frame();
        }
    }

    /// <summary>
    /// Clears the button and key after every frame, so a press from one command never carries into
    /// the frames of a later wait or hover.
    /// </summary>
    private static void frame(System.Action input = null)
    {
        Engine.Frame(FrameLength, input);
        Input.leftButtonPressed = false;
        Input.keyHeld = KeyCode.None;
    }

    /// <summary>
    /// GameObject.Find sees only active objects in the scene, so hidden panels, anything under an
    /// inactive parent and prefab templates are reported as missing.
    /// </summary>
    private static GameObject find(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found == null)
        {
            System.Console.WriteLine("Nothing named " + name + " here");
        }
        return found;
    }

    /// <summary>
    /// Drops z: an object at (2, 1, 5) gives (2, 1, 0), which the camera turns into a ray at x 2, y
    /// 1 from its own depth.
    /// </summary>
    private static Vector3 screenPoint(GameObject obj)
    {
        return new Vector3(obj.transform.position.x, obj.transform.position.y, 0);
    }

    /// <summary>
    /// An inactive object is left out together with all its children, even active ones. Scale is
    /// shown only when it differs from (1, 1, 1) by 1e-5 or more. Newlines in text are written as
    /// \n so each object stays on one output line, and each level of children is indented two more
    /// spaces.
    /// </summary>
    private static void look(GameObject obj, string indent)
    {
        if (!obj.activeSelf)
        {
            return;
        }
        string line = indent + obj.name + " " + format(obj.transform.position);
        if (obj.transform.localScale != new Vector3(1, 1, 1))
        {
            line += " scale " + format(obj.transform.localScale);
        }
        Text text = obj.GetComponent<Text>();
        Image image = obj.GetComponent<Image>();
        SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
        Toggle toggle = obj.GetComponent<Toggle>();
        InputField field = obj.GetComponent<InputField>();
        if (text != null)
        {
            line += " text \"" + text.text.Replace("\n", "\\n") + "\"";
        }
        if (image != null)
        {
            line += " colour " + format(image.color);
        }
        if (sprite != null)
        {
            line += " colour " + format(sprite.color);
        }
        if (toggle != null)
        {
            line += toggle.isOn ? " on" : " off";
        }
        if (field != null)
        {
            line += " input \"" + field.text + "\"";
        }
        System.Console.WriteLine(line);
        foreach (Transform child in obj.transform)
        {
            look(child.gameObject, indent + "  ");
        }
    }

    /// <summary>
    /// Writes up to two decimals, drops trailing zeros and always uses a dot: (1.5, 0, -10) prints
    /// as written, and 0.333 prints as 0.33.
    /// </summary>
    private static string format(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
    }

    private static string format(Color c)
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
    }

    /// <summary>
    /// Each load records the name in scene and prints it before building, so the output marks every
    /// load. Registering the same name again replaces its builder.
    /// </summary>
    private static void register(string name, System.Action build)
    {
        Engine.scenes[name] = () =>
        {
            scene = name;
            System.Console.WriteLine("Scene " + name);
            build();
        };
    }

    /// <summary>
    /// The constructor already makes the object a root. SetParent then moves it under the parent
    /// while keeping its zero local position, so it sits at the parent's position.
    /// </summary>
    private static GameObject make(string name, Transform parent = null)
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
        {
            obj.transform.SetParent(parent, false);
        }
        return obj;
    }

    /// <summary>
    /// Returns the component rather than the object; the object is reached through the component's
    /// gameObject.
    /// </summary>
    private static T add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Inactive from the start, so GameObject.Find, look and Engine.Frame skip it, and scripts on
    /// it or under it do not start until it is activated.
    /// </summary>
    private static GameObject hidden(string name)
    {
        GameObject obj = make(name);
        obj.SetActive(false);
        return obj;
    }

    /// <summary>
    /// Placeholders that carry only a name. AudioSource.Play prints a clip's name, and look shows
    /// no sprites.
    /// </summary>
    private static Sprite sprite(string name)
    {
        return new Sprite { name = name };
    }

    private static AudioClip clip(string name)
    {
        return new AudioClip { name = name };
    }

    private static void buildMainMenu()
    {
        MainMenuController menu = add<MainMenuController>("MainMenu");
        menu.playButton = add<Button>("PlayButton");
        menu.howToButton = add<Button>("HowToButton");
        menu.configButton = add<Button>("ConfigButton");
        menu.howToPanel = hidden("HowToPanel");
        menu.configPanel = hidden("ConfigPanel");
        // A child of ConfigPanel, so it stays hidden and cannot be found while that panel is
        // inactive.
        menu.tutorialToggle = add<Toggle>("TutorialToggle", menu.configPanel.transform);
    }

    private static void buildTutorial()
    {
        TutorialController tutorial = add<TutorialController>("Tutorial");
        buildStage(tutorial, add<UIControllerTuto>("UI"));
        tutorial.idleTuto = hidden("IdleTuto");
        tutorial.moveTuto = hidden("MoveTuto");
        tutorial.speakTuto = hidden("SpeakTuto");
        tutorial.emoteTuto = hidden("EmoteTuto");
    }

    private static void buildGame()
    {
        GameController game = add<GameController>("Game");
        buildStage(game, add<UIController>("UI"));
        // These buttons call the controller's methods directly through their listeners, without
        // being stored in any of its fields.
        add<Button>("PauseButton").onClick.AddListener(game.pauseGame);
        add<Button>("ResumeButton").onClick.AddListener(game.resumeGame);
    }

    private static void buildGameOver()
    {
        GameOverUIController gameOver = add<GameOverUIController>("GameOver");
        gameOver.scoreText = add<Text>("ScoreText");
        gameOver.playAgainButton = add<Button>("PlayAgainButton");
        gameOver.mainMenuButton = add<Button>("MainMenuButton");
        gameOver.applause = clip("applause");
        gameOver.mistake = clip("mistake");
    }

    // What the tutorial and the game round share. TutorialController and GameController, and
    // UIControllerTuto and UIController, have the same fields under the same names.
    private static void buildStage(dynamic controller, dynamic ui)
    {
        // Camera.main is the first active Camera, so rays start from this one. At z -10 its rays
        // run along +z to objects in front of it, and its y of 1 does not shift them.
        GameObject camera = make("Main Camera");
        camera.transform.position = new Vector3(0, 1, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraSway>();
        add<Image>("Blackout");

        // Both parameters are dynamic, so each assignment is bound by field name at run time. A
        // controller or UI type that lacks one of these fields makes the build throw when the
        // scene loads.
        controller.ActorPrefab = actorPrefab();
        controller.PropPrefab = propPrefab();
        controller.tutorialUI1 = add<Canvas>("TutorialUI1");
        controller.tutorialUI2 = add<Canvas>("TutorialUI2");
        // Both canvases start inactive, so their objects are neither found nor updated until
        // shown.
        controller.tutorialUI1.gameObject.SetActive(false);
        controller.tutorialUI2.gameObject.SetActive(false);
        controller.protagSprite = sprite("Protagonist");
        controller.actorSprite = sprite("Actor");
        controller.propSprites = new List<Sprite> { sprite("Tree"), sprite("Tower"), sprite("House") };
        controller.buzzSound = clip("buzz");
        controller.introSound = clip("intro");
        controller.correct = clip("correct");
        controller.mistake = clip("mistake");

        // The card script goes on the controller's own object.
        CardController cards = ((Component)controller).gameObject.AddComponent<CardController>();
        cards.textReference = add<Text>("CardText");
        cards.titleReference = add<Text>("CardTitle");
        cards.nextButton = add<Button>("NextButton");
        cards.prevButton = add<Button>("PrevButton");
        cards.pageSound = clip("page");

        ui.speakInput = add<InputField>("SpeakInput");
        ui.speakButton = add<Button>("SpeakButton");
        ui.emoteButtons = new List<Button> { add<Button>("EmoteBtn_happy"), add<Button>("EmoteBtn_angry"), add<Button>("EmoteBtn_sad") };
        ui.turnPanel = make("TurnPanel");
        ui.screenTxt = add<Text>("ScreenText");
        ui.turnTitle = add<Text>("TurnTitle");
        ui.doneActionSprite = sprite("Done");
        // The template has a Number child. Engine.Prefab takes the template out of the scene, and
        // each instance copies the child as well.
        GameObject turnIcon = make("TurnIcon");
        add<Text>("Number", turnIcon.transform);
        ui.turnIconPrefab = Engine.Prefab(turnIcon);
        ui.actionIconPrefab = Engine.Prefab(add<Image>("ActionIcon").gameObject);
    }

    private static GameObject actorPrefab()
    {
        GameObject actor = make("Actor");
        BaseActor script = actor.AddComponent<BaseActor>();
        actor.AddComponent<BoxCollider>();
        actor.AddComponent<Clickable>();
        add<SpriteRenderer>("Sprite", actor.transform);
        GameObject bubble = make("SpeechBubble");
        bubble.transform.localPosition = new Vector3(0, 2, 0);
        add<Text>("Text", bubble.transform);
        // The bubble and the spotlight are templates outside the actor's tree. Engine.clone
        // redirects only references inside the copied tree, so every actor clone keeps pointing at
        // these same templates.
        script.speechBubblePrefab = Engine.Prefab(bubble);
        script.ActorSpotLightPrefab = Engine.Prefab(make("SpotLight"));
        script.stepsound = clip("step");
        script.talksound = clip("talk");
        return Engine.Prefab(actor);
    }

    private static GameObject propPrefab()
    {
        GameObject prop = make("Prop");
        prop.AddComponent<Clickable>();
        prop.AddComponent<BoxCollider>();
        // Set on the template; Engine.clone copies script fields, so every prop made from it
        // starts with randomCurrent true.
        prop.AddComponent<Sponge>().randomCurrent = true;
        add<SpriteRenderer>("Sprite", prop.transform);
        return Engine.Prefab(prop);
    }
}
