/*
 * Drives the game end to end by sending text commands such as "click PlayButton", "wait 3.1",
 * "type …", "key return" and "hover Tree" to Program, then reading scene objects, Global.instance
 * settings and private controller fields through reflection. Each scenario starts with Begin,
 * which resets the shared Global settings and the random seed before Program.Start, so every run
 * sees the same generated round. StartRound adds a play click and one more frame so GameController
 * has built its sets. The TurnGenerator, Set and Action checks build those objects directly,
 * without loading a scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps its scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Counters such as "mistakes" and "success", the "sets" list and checkIfCorrectInput are
    /// private, so GetField and GetMethod need NonPublic; without it they return null and the
    /// following GetValue or Invoke throws.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
    /// <summary>
    /// The assertions on set counts and idle counts hold for the rounds this seed yields, so
    /// changing it can change which of them pass.
    /// </summary>
    const int Seed = 9;

    // The main menu, with the settings as a new run has them.
    static void Begin(bool tutorial)
    {
        // Global.instance outlives each scenario, so these fields are reset before the menu starts
        // rather than carried over from the previous one.
        Global.instance.tutorial = tutorial;
        Global.instance.hasSeenTutorial = false;
        Global.instance.lastscore = 0;
        // Seeding before Program.Start makes every random draw that follows repeat from run to
        // run.
        Random.InitState(Seed);
        Program.Start();
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Commands run strictly in the order given, and each finishes before the next is sent.
            Program.Command(command);
        }
    }

    // Loads the scene, then runs the frame in which its scripts start.
    static void Load(string scene)
    {
        // LoadScene only records the name; the swap happens when the first frame ends, and only
        // the second frame runs the new objects, so both frames are needed.
        SceneManager.LoadScene(scene);
        Engine.Frame(Program.FrameLength, null);
        Engine.Frame(Program.FrameLength, null);
    }

    // A seeded game round, its scripts started.
    static GameController StartRound()
    {
        Begin(false);
        // With the tutorial off, the play button loads Scenes/Game; the extra frame lets
        // GameController start and generate its sets before it is looked up.
        Run("click PlayButton");
        Engine.Frame(Program.FrameLength, null);
        return Object.FindObjectOfType<GameController>();
    }

    /// <summary>
    /// Cached once and used both to read the generated sets and, in the input check, to overwrite
    /// them with a hand-built set.
    /// </summary>
    static readonly FieldInfo SetsField = typeof(GameController).GetField("sets", Private);

    static List<Set> Sets(GameController game)
    {
        return (List<Set>)SetsField.GetValue(game);
    }

    static int Count(object controller, string counter)
    {
        // The field is looked up on the runtime type, so the same helper reads GameController and
        // TutorialController counters.
        return (int)controller.GetType().GetField(counter, Private).GetValue(controller);
    }

    static string Shown(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    static bool HasOutline(string name)
    {
        // A Transform enumerates its direct children, so only an "Outline" object parented right
        // under the named object counts.
        return GameObject.Find(name).transform.Cast<Transform>().Any(child => child.name == "Outline");
    }

    static Turn PlayerTurn(Action action)
    {
        // Actor id 0 is the player, the first name passed to Generator and the "You" of the card
        // text.
        return new Turn(new List<Action> { action }, 0);
    }

    static List<GameObject> Named(params string[] names)
    {
        return names.Select(name => new GameObject(name)).ToList();
    }

    static TurnGenerator Generator(List<GameObject> props, int maxTurnsPerSet, params string[] actorNames)
    {
        List<GameObject> actors = Named(actorNames);
        for (int i = 0; i < actors.Count; i++)
        {
            // The actor list is built from the names in order, so index i carries name i and index
            // 0 is the player.
            actors[i].AddComponent<BaseActor>().setActorName(actorNames[i]);
        }
        return new TurnGenerator(1, 3, 4, 6, 2, maxTurnsPerSet, actors.Count, 0.1f, 0.2f, props, new List<string> { "waaa" }, new List<Action.Emote>(), actors);
    }

    [Fact]
    public void MainMenuOpensOnePanelAtATimeAndPlaysByTheTutorialSetting()
    {
        Begin(true);
        Run("click HowToButton");
        Assert.NotNull(GameObject.Find("HowToPanel"));
        Run("click ConfigButton");
        // Opening the config panel closes the how-to panel, and a second click on ConfigButton
        // closes config again.
        Assert.Null(GameObject.Find("HowToPanel"));
        Assert.NotNull(GameObject.Find("ConfigPanel"));
        Run("click ConfigButton");
        Assert.Null(GameObject.Find("ConfigPanel"));
        Run("click PlayButton");
        Assert.Equal("Scenes/Tutorial", Program.scene);

        Begin(true);
        // Toggle raises onValueChanged only on a real change, so one click turns the tutorial
        // setting from true to false.
        Run("click ConfigButton", "click TutorialToggle", "click PlayButton");
        Assert.False(Global.instance.tutorial);
        Assert.Equal("Scenes/Game", Program.scene);
    }

    [Fact]
    public void TutorialDoneRightGoesOnToTheGame()
    {
        Begin(true);
        Run("click PlayButton", "wait 3.1", "key return", "wait 3.1");
        Transform player = Object.FindObjectOfType<BaseActor>().transform;
        Vector3 start = player.position;
        // The player walks to the Tree at its speed per second, one frame's share at a time.
        Run("click Tree");
        Assert.NotEqual(start, player.position);
        // MoveTowards returns its target when the target lies within the step, so equality means
        // the click's frame moved the player at most 3 × FrameLength; with the NotEqual above, it
        // moved but no further than that.
        Assert.Equal(player.position, Vector3.MoveTowards(start, player.position, 3f * Program.FrameLength));
        Run("type This is a tutorial", "click SpeakButton", "click EmoteBtn_happy", "wait 3.1");
        // Finishing the speak and emote steps marks the tutorial as seen and moves on to the game.
        Assert.True(Global.instance.hasSeenTutorial);
        Assert.Equal("Scenes/Game", Program.scene);
    }

    [Fact]
    public void RoundWithNoInputScoresTheShareOfExpectedIdles()
    {
        GameController game = StartRound();
        // Only turns whose actor id is 0 belong to the player, so only their actions count toward
        // the score.
        List<Action> playerActions = Sets(game).SelectMany(set => set.getTurns()).Where(turn => turn.getActorId() == 0)
            .SelectMany(turn => turn.getActions()).ToList();
        int idle = playerActions.Count(action => action.getType() == Action.Type.idle);
        // Requiring at least one idle and at least one other action keeps the expected score
        // strictly between 0 and 100.
        Assert.InRange(idle, 1, playerActions.Count - 1);

        // At most 200 one-second waits; the loop stops as soon as the round ends on its own.
        for (int i = 0; i < 200 && Program.scene != "Scenes/GameOver"; i++)
        {
            Run("wait 1");
        }

        Assert.Equal("Scenes/GameOver", Program.scene);
        // With no input, only idle actions count as correct: for example, 3 idles out of 8 player
        // actions give (int)(0.375 × 100) = 37, truncated after float division.
        Assert.Equal((int)((float)idle / playerActions.Count * 100), Global.instance.lastscore);
    }

    [Fact]
    public void CardsHoldOneTextPerSetAndNextAndPrevWrap()
    {
        GameController game = StartRound();
        List<Set> sets = Sets(game);
        List<Card> cards = game.GetComponent<CardController>().cards;
        int n = sets.Count;
        Assert.True(n > 1);
        // Both sides are sorted, so the check is that cards and sets hold the same texts, whatever
        // order the cards are in.
        Assert.Equal(sets.Select(set => set.generateCardText()).OrderBy(text => text), cards.Select(card => card.getText()).OrderBy(text => text));
        Assert.Equal("Card (1/" + n + ")", Shown("CardTitle"));
        Assert.Equal(cards[0].getText(), Shown("CardText"));

        // Prev from card 1 wraps to card n; the two Next clicks then go n → 1 → 2.
        Run("click PrevButton");
        Assert.Equal("Card (" + n + "/" + n + ")", Shown("CardTitle"));
        Assert.Equal(cards[n - 1].getText(), Shown("CardText"));
        Run("click NextButton", "click NextButton");
        Assert.Equal("Card (2/" + n + ")", Shown("CardTitle"));
        Assert.Equal(cards[1].getText(), Shown("CardText"));
    }

    [Fact]
    public void GameOverShowsTheScoreAndLoadsTheChosenScene()
    {
        Begin(false);
        Global.instance.lastscore = 51;
        Load("Scenes/GameOver");
        Assert.Equal("Score\n<size=50>51/100</size>", Shown("ScoreText"));
        // A score of 51 gives applause while 50 gives the mistake sound, so the boundary lies
        // between them.
        Assert.Equal("applause", GameObject.Find("GameOver").GetComponent<AudioSource>().clip.name);
        Run("click PlayAgainButton");
        Assert.Equal("Scenes/Game", Program.scene);

        // The play-again click left the game-over scene, so it is loaded again before the second
        // button is tried.
        Load("Scenes/GameOver");
        Run("click MainMenuButton");
        Assert.Equal("Scenes/MainMenu", Program.scene);
    }

    [Fact]
    public void GameOverAt50PlaysTheMistakeSound()
    {
        Begin(false);
        Global.instance.lastscore = 50;
        Load("Scenes/GameOver");
        Assert.Equal("mistake", GameObject.Find("GameOver").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void HoveredPropAloneHasAnOutline()
    {
        Begin(true);
        Run("click PlayButton", "wait 3.1", "key return", "hover Tree");
        Assert.True(HasOutline("Tree"));
        Assert.Equal(Color.black, GameObject.Find("Outline").GetComponent<SpriteRenderer>().color);

        // Moving the hover to another prop takes the outline off the first one.
        Run("hover Tower");
        Assert.False(HasOutline("Tree"));
        Assert.True(HasOutline("Tower"));

        Run("hover ScreenText");
        // Hovering something that is not a prop leaves no "Outline" object anywhere in the scene.
        Assert.Null(GameObject.Find("Outline"));
    }

    [Fact]
    public void PausedRoundHoldsItsTurnUntilResumed()
    {
        GameController game = StartRound();
        Run("wait 8.5", "click PauseButton");
        Assert.Equal(GameController.State.paused, game.currentState);
        // Captured as a tuple so the turn position and the action timer can be compared in one
        // assertion.
        var paused = (game.setCount, game.turnCount, game.actionCount, game.currentActionTimer);

        Run("wait 5");
        Assert.Equal(paused, (game.setCount, game.turnCount, game.actionCount, game.currentActionTimer));

        Run("click ResumeButton", "wait 3.1");
        // The timer is left out here: after 3.1 seconds of play, at least one of the counters must
        // have advanced.
        Assert.NotEqual((paused.setCount, paused.turnCount, paused.actionCount), (game.setCount, game.turnCount, game.actionCount));
    }

    [Fact]
    public void CameraSwaysAndPropsPulseOverFrames()
    {
        Begin(true);
        Run("click PlayButton", "wait 0.1");
        Vector3 camera = GameObject.Find("Main Camera").transform.position;
        Vector3 tree = GameObject.Find("Tree").transform.localScale;

        Run("wait 1");
        Vector3 cameraLater = GameObject.Find("Main Camera").transform.position;
        Vector3 treeLater = GameObject.Find("Tree").transform.localScale;
        Assert.NotEqual(camera, cameraLater);
        Assert.InRange(cameraLater.y, 1f, 3f);
        Assert.NotEqual(tree, treeLater);
        Assert.InRange(treeLater.y, 1f, 2f);
    }

    [Fact]
    public void PlayerInputIsCheckedAgainstTheExpectedAction()
    {
        GameController game = StartRound();
        Run("wait 8.5", "click PauseButton");
        GameObject tree = GameObject.Find("Tree");
        MethodInfo check = typeof(GameController).GetMethod("checkIfCorrectInput", Private);
        System.Action<Turn> expect = turn =>
        {
            Set set = new Set();
            set.setTurns(new List<Turn> { turn });
            SetsField.SetValue(game, new List<Set> { set });
            // With the sets replaced by one single-turn set and every counter at 0, the check
            // compares the input with that turn's first action.
            game.setCount = game.turnCount = game.actionCount = 0;
        };
        System.Func<Turn, Action, bool> attempt = (expected, done) =>
        {
            expect(expected);
            return (bool)check.Invoke(game, new object[] { done });
        };
        int mistakes = Count(game, "mistakes");
        int success = Count(game, "success");

        Assert.False(attempt(new Turn(new List<Action> { new Action(Action.Type.idle) }, 1), new Action(Action.Type.idle)));
        Assert.Contains("It's not your turn!", Shown("ScreenText"));
        // Acting during another actor's turn is refused without adding a mistake.
        Assert.Equal(mistakes, Count(game, "mistakes"));

        Action move = new Action(Action.Type.move, tree);
        Assert.False(attempt(PlayerTurn(move), new Action(Action.Type.idle)));
        Assert.Contains("Wrong action!", Shown("ScreenText"));
        // A wrong answer still marks the expected action as performed, only not correctly.
        Assert.True(move.getPerformed());
        Assert.False(move.getPerformedCorrectly());
        Assert.False(attempt(PlayerTurn(new Action(Action.Type.move, tree)), new Action(Action.Type.move, GameObject.Find("Tower"))));
        Assert.Contains("You didn't move right!", Shown("ScreenText"));
        Assert.False(attempt(PlayerTurn(new Action(Action.Type.emote, Action.Emote.happy)), new Action(Action.Type.emote, Action.Emote.sad)));
        Assert.Contains("Wrong emotion!", Shown("ScreenText"));
        Assert.False(attempt(PlayerTurn(new Action(Action.Type.speak, "waaa")), new Action(Action.Type.speak, "oh no!")));
        Assert.Contains("You said the wrong thing!", Shown("ScreenText"));
        // Each of the four wrong attempts added one mistake.
        Assert.Equal(mistakes + 4, Count(game, "mistakes"));

        Turn speak = PlayerTurn(new Action(Action.Type.speak, "waaa"));
        // "WAAA" is accepted against "waaa", so spoken text is compared without regard to case.
        Assert.True(attempt(speak, new Action(Action.Type.speak, "WAAA")));
        Assert.Contains("Correct!", Shown("ScreenText"));
        // The same Turn object is reused, and its action is already performed, so the second try
        // is refused and neither counter changes.
        Assert.False(attempt(speak, new Action(Action.Type.speak, "waaa")));
        Assert.Contains("You already performed this action", Shown("ScreenText"));
        Assert.Equal(success + 1, Count(game, "success"));
        Assert.Equal(mistakes + 4, Count(game, "mistakes"));

        // The same check, reached from the emote buttons.
        expect(PlayerTurn(new Action(Action.Type.emote, Action.Emote.angry)));
        // With the timer at 0 and the round resumed, the emote button runs the same check against
        // the angry emote.
        game.currentActionTimer = 0;
        Run("click ResumeButton", "click EmoteBtn_angry");
        Assert.Equal(success + 2, Count(game, "success"));
    }

    [Fact]
    public void TutorialRefusesAWrongStep()
    {
        Begin(true);
        Run("click PlayButton", "wait 3.1", "key return", "click Tree");
        TutorialController tutorial = Object.FindObjectOfType<TutorialController>();
        Assert.Contains("Wrong action!", Shown("ScreenText"));
        // A wrong step leaves the tutorial on the same step; each of the four wrong steps below
        // adds one tutorial mistake.
        Assert.Equal(TutorialController.State.tutoIdle, tutorial.currentState);

        Run("wait 3.1", "click Tower");
        Assert.Contains("You didn't move right!", Shown("ScreenText"));
        Assert.Equal(TutorialController.State.tutoMove, tutorial.currentState);

        Run("click Tree", "type this is a tutorial", "click SpeakButton");
        Assert.Contains("You said the wrong thing!", Shown("ScreenText"));
        Assert.Equal(TutorialController.State.tutoSpeak, tutorial.currentState);

        Run("type This is a tutorial", "click SpeakButton", "click EmoteBtn_sad");
        Assert.Contains("Wrong emotion!", Shown("ScreenText"));
        Assert.Equal(TutorialController.State.tutoEmote, tutorial.currentState);
        Assert.Equal(4, Count(tutorial, "mistakes"));
    }

    [Fact]
    public void GeneratedSetsKeepTheirRangesAndOnlyTheLastIsTrimmedAndMarked()
    {
        // Three actors, two props and at most four turns per set; the loop below checks the ranges
        // over 20 seeds.
        TurnGenerator generator = Generator(Named("Tree", "Tower"), 4, "You", "Bob", "Sans");
        for (int seed = 0; seed < 20; seed++)
        {
            Random.InitState(seed);
            List<Set> sets = generator.generate();
            foreach (Set set in sets)
            {
                bool last = set == sets.Last();
                Assert.NotEqual(0, set.getTurns()[0].getActorId());
                // Every set has 2 to 4 turns, except the last, which has at most 3.
                Assert.InRange(set.getTurns().Count, 2, last ? 3 : 4);
                Assert.All(set.getTurns(), turn => Assert.InRange(turn.getNumberOfActions(), 1, 3));
                Assert.Equal(last, set.generateCardText().EndsWith("\n-THE END-"));
            }
        }

        // With only the player to draw, the first turn's actor draw fails and is logged; the set is
        // still built, that turn keeping -1.
        Set alone = new Set(Generator(Named("Tree"), 4, "You"), 0);
        Assert.Equal(-1, alone.getTurns()[0].getActorId());
    }

    [Fact]
    public void CardTextNamesTheActorsAndPutsThePlayersLinesInOrange()
    {
        List<GameObject> props = Named("Tree");
        // The generated turns are replaced with three hand-made ones; actor 1 is Bob and actor 0
        // is the player.
        Set set = new Set(Generator(props, 3, "You", "Bob"), 0);
        set.setTurns(new List<Turn>
        {
            new Turn(new List<Action> { new Action(Action.Type.move, props[0]), new Action(Action.Type.speak, "waaa") }, 1),
            new Turn(new List<Action> { new Action(Action.Type.idle), new Action(Action.Type.emote, Action.Emote.angry) }, 0),
            new Turn(new List<Action> { new Action(Action.Type.emote, Action.Emote.sad) }, 1),
        });
        // The player's line is wrapped in orange with its newline inside the tag, speech is shown
        // in italics and quoted, and the angry emote is shown as >:C.
        Assert.Equal("Bob: move to Tree, <i>'waaa'</i>\n<color=orange>You: idle, emote >:C\n</color>Bob: emote :(", set.generateCardText());

        set.setAsFinal();
        // Once the set is marked final, Bob's closing emote turn is gone, the orange tag closes
        // before the newline, and "-THE END-" is appended.
        Assert.Equal("Bob: move to Tree, <i>'waaa'</i>\n<color=orange>You: idle, emote >:C</color>\n-THE END-", set.generateCardText());
    }

    [Fact]
    public void ActionTakesOnlyTheFourLowercaseTypeNames()
    {
        Assert.Equal(Action.Type.emote, new Action("emote").getType());
        // Only the exact lowercase names are recognised: "Move" falls back to idle.
        Assert.Equal(Action.Type.idle, new Action("Move").getType());
        Action action = new Action("speak");
        action.setType("move");
        Assert.Equal(Action.Type.move, action.getType());
        action.setType("run");
        // An unknown name passed to setType leaves the current type as it was.
        Assert.Equal(Action.Type.move, action.getType());
    }
}
