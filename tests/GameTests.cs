/*
 * Runs the built game as a separate dotnet process, types a script of text commands into its
 * standard input and checks what it prints. Play starts Example.dll, writes the whole script,
 * closes input, reads all output and fails on any "Error". Lines, Values and Count cut that output
 * into the pieces the asserts compare. The constant scripts are joined so that later tests begin
 * inside a fight that is already running. The last test also loads scenes inside the test process
 * through Program.AddScenes, SceneManager and Engine.Frame, and captures Console output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ralbetra;
using Xunit;

/// <summary>
/// Each test types commands into the start, as a player would, and reads what it prints.
/// </summary>
public class GameTests
{
    // Pads A and B open the fight and pick sides: A is Player1 (left), B Player2 (right).
    const string Select = "move A -1\nmove B 1\nconfirm A 1\nconfirm B 1\nwait 2.1\n";
    /// <summary>
    /// Fight plugs in two pads, presses start on A, waits for the load, then runs Select; its wait
    /// 2.1 is longer than the two-second confirm hold.
    /// </summary>
    const string Fight = "pad A\npad B\nstart A 1\nwait 0.1\n" + Select;
    // Player1 walks up until Player2 stands at its attack point.
    const string Approach = "move A 1\nwait 1\nmove A 0\n";
    /// <summary>
    /// The 1.1 second wait lets each attack end, since damage only lands when an attack ends,
    /// before the next one starts.
    /// </summary>
    const string Attack = "attack A 1\nwait 1.1\n";
    /// <summary>
    /// Each attack takes 30, so three leave Player2 at 10 and the fourth kills it.
    /// </summary>
    const string Kill = Attack + Attack + Attack + Attack;

    /// <summary>
    /// A fresh process per call, so no test sees another test's game state.
    /// </summary>
    static string Play(string input)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using var process = Process.Start(start);
        process.StandardInput.Write(input);
        // Closing input marks the end of the script, so the game reaches end of input instead of
        // waiting for more.
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // A printed "Error" fails the test whatever the caller asserts afterwards.
        Assert.DoesNotContain("Error", output);
        return output;
    }

    // The printed lines that start with the given text, in order.
    static string[] Lines(string output, string start) =>
        output.Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith(start)).ToArray();

    // Each value that show printed under the given name, in order.
    static string[] Values(string output, string name) =>
        Regex.Matches(output, $@"\b{name}=(\(.*?\)|[^,\n]*)").Select(match => match.Groups[1].Value).ToArray();

    /// <summary>
    /// Escaping makes parentheses, as in "DevicePanel(Clone)", match literally.
    /// </summary>
    static int Count(string output, string text) => Regex.Matches(output, Regex.Escape(text)).Count;

    [Fact]
    public void StartOrPlayLoadsTheFightAndKeepsTheGame()
    {
        // Both the start button on a pad and a click on Play must reach the same scene.
        foreach (string load in new[] { "pad A\nstart A 1\n", "click Play\n" })
        {
            string output = Play(load + "wait 0.1\nshow\n");
            Assert.Contains("scene: PlayerMovement, state: DeviceSelection", output);
            // Substring(8) drops "active: ", then exactly one "Game" entry must remain in the list
            // after the load.
            Assert.Single(Lines(output, "active:")[0].Substring(8).Split(", "), "Game");
        }
    }

    [Fact]
    public void StartIgnoresACanceledPress()
    {
        // A value of 0 is the release, which must not load the fight.
        Assert.Contains("scene: StartScene", Play("pad A\nstart A 0\nwait 0.1\nshow\n"));
    }

    [Fact]
    public void HoldingFillsAndClicksLettingGoDrains()
    {
        // Half a second held and a quarter drained leaves 0.25; from there 0.8 more seconds held
        // passes 1, which clicks Play.
        string output = Play("pad A\nplay A 1\nwait 0.5\nplay A 0\nwait 0.25\nshow Play\nshow\nplay A 1\nwait 0.8\nshow\n");
        Assert.Contains("fillAmount=0.25", output);
        Assert.Equal(new[] { "scene: StartScene, state: StartScene", "scene: PlayerMovement, state: DeviceSelection" }, Lines(output, "scene:"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // After quit and a wait, show prints no scene because the program has ended.
        Assert.DoesNotContain("scene:", Play("pad A\nquit A 1\nwait 1.1\nshow\n"));
    }

    [Fact]
    public void PadsPickSidesAndStartTheGame()
    {
        // Pad C is plugged in and unplugged again, so only two panels stay. A takes the right side
        // first, B is pushed back from it, then takes the left.
        string output = Play("pad A\nstart A 1\nwait 0.1\npad B\npad C\nunplug C\nwait 0.1\nshow\n"
            + "move A 1\nmove A 0\nconfirm A 1\nwait 2.1\nmove B 1\nwait 0.1\nshow Confirm\n"
            + "move B 0\nmove B -1\nconfirm B 1\nwait 2.1\nshow\nshow Player1\n");
        string[] active = Lines(output, "active:");
        Assert.Equal(2, Count(active[0], "DevicePanel(Clone)"));
        // B's push to the side that A holds sends its panel back to the middle.
        Assert.Equal(new[] { "(175.00, 0.00)", "(0.00, 0.00)" }, Values(output, "anchoredPosition"));
        Assert.Contains("scene: PlayerMovement, state: IsPlaying", output);
        Assert.DoesNotContain("DeviceSelectionMenu", active[1]);
        Assert.Contains("GameStart", active[1]);
        // B confirmed on the left side, so Player1 holds B.
        Assert.Equal(new[] { "B" }, Values(output, "device"));
    }

    [Fact]
    public void AStickStepsOncePerPushPastTheThresholds()
    {
        // 0.6 is not past the push threshold. 0.3 does not re-arm the stick, so the -1 after it
        // does nothing. 0.1 re-arms it, and -1 then steps back to the middle.
        string output = Play("pad A\nstart A 1\nwait 0.1\nmove A 0.6\nshow Confirm\n"
            + "move A 1\nmove A 0.3\nmove A -1\nshow Confirm\nmove A 0.1\nmove A -1\nshow Confirm\n");
        Assert.Equal(new[] { "(0.00, 0.00)", "(175.00, 0.00)", "(0.00, 0.00)" }, Values(output, "anchoredPosition"));
    }

    [Fact]
    public void ConfirmAssignsOnlyAfterTwoSecondsOnASide()
    {
        // A hold in the middle fills nothing, and a hold of 1.9 seconds assigns nothing.
        string output = Play("pad A\nstart A 1\nwait 0.1\nconfirm A 1\nwait 1\nshow ConfirmBar\nconfirm A 0\n"
            + "move A 1\nconfirm A 1\nwait 1.9\nconfirm A 0\nwait 0.1\nshow Player2\n"
            // A hold let go after the stick took the panel back to the middle ends there too.
            + "confirm A 1\nmove A 0\nmove A -1\nconfirm A 0\nwait 2.1\nmove A 0\nmove A 1\nconfirm A 1\nwait 2.1\nshow Player2\n");
        Assert.Equal(new[] { "0" }, Values(output, "fillAmount"));
        Assert.Equal(new[] { "null", "A" }, Values(output, "device"));
    }

    [Fact]
    public void EachFighterMovesFromItsOwnPad()
    {
        // -2 plus 0.5 seconds at 3 units a second gives -0.5. Player2 stays put because only A
        // moved.
        string output = Play(Fight + "move A 1\nwait 0.5\nshow Player1\nshow Player2\nmove A 0\nwait 0.1\nshow Player1\n");
        Assert.Equal(new[] { "(-0.50, 0.00, 0.00)", "(2.00, 0.00, 0.00)", "(-0.50, 0.00, 0.00)" }, Values(output, "position"));
        Assert.Equal(new[] { "1", "0", "0" }, Values(output, "volume"));
        Assert.Equal(new[] { "True", "False", "False" }, Values(output, "isWalking"));
    }

    [Fact]
    public void InputBeforeTheGameStartsIsIgnored()
    {
        // Join still records A, but the move has no effect before sides are picked.
        string output = Play("pad A\nstart A 1\nwait 0.1\njoin A 1\nmove A 1\nwait 0.5\nshow Player1\n");
        Assert.Equal(new[] { "A" }, Values(output, "device"));
        Assert.Equal(new[] { "(-2.00, 0.00, 0.00)" }, Values(output, "position"));
    }

    [Fact]
    public void AttacksTakeHealthWhenTheyEndUntilAFighterDies()
    {
        string output = Play(Fight + Approach + "attack A 1\nwait 0.9\nshow Player2\nwait 0.2\nshow Player2\nshow Player2Fill\n"
            + Attack + Attack + Attack + "show\nshow Player1\n");
        // At 0.9 seconds the attack has not ended, so health is still 100.
        Assert.Equal(new[] { "100", "70" }, Values(output, "currentHealth").Take(2));
        // 70 lies halfway between the default limits 40 and 100.
        Assert.Contains("color=RGBA(0.500, 0.500, 0.000, 1.000)", output);
        Assert.Equal(4, Count(output, "Player1 plays hit"));
        Assert.Contains("Player2 died!", output);
        Assert.Contains("state: PlayerWon", output);
        Assert.Contains("RetryPanel, Retry, Quit", output);
        Assert.Contains("Won=True", output);
    }

    [Fact]
    public void ADefendedAttackTakesNoHealth()
    {
        // B defending turns A's hit into a deflect.
        string output = Play(Fight + Approach + "defend B 1\n" + Attack + "show Player2\n");
        Assert.Contains("Player1 plays deflect", output);
        Assert.Equal(new[] { "100" }, Values(output, "currentHealth"));
    }

    [Fact]
    public void ASpecialAttackTakesItsDamageWhenItEnds()
    {
        // The special has not ended at 1.9 seconds and has ended by 2.1, taking 20.
        string output = Play(Fight + Approach + "special A 1\nwait 1.9\nshow Player2\nwait 0.2\nshow Player2\n");
        Assert.Equal(new[] { "100", "80" }, Values(output, "currentHealth"));
    }

    [Fact]
    public void AfterAWinTheDeadStayStillAndTheWinnerMoves()
    {
        // Approach takes Player1 from -2 to 1, and 1.1 seconds left at 3 a second gives -2.3. B,
        // the dead fighter, neither attacks nor moves.
        string output = Play(Fight + Approach + Kill + "attack B 1\nmove B 1\nmove A -1\nwait 1.1\nshow Player1\nshow Player2\n");
        Assert.Equal("100", Values(output, "currentHealth")[0]);
        Assert.Equal(new[] { "(-2.30, 0.00, 0.00)", "(2.00, 0.00, 0.00)" }, Values(output, "position"));
    }

    [Fact]
    public void RetryPlaysAnotherRound()
    {
        // The earlier round's menu no longer hears a pad plugged in.
        string output = Play(Fight + Approach + Kill + "retry A 1\nwait 1.1\npad C\nwait 0.1\nshow\n" + Select + Approach + Kill + "show\n");
        // Retry returns to side selection, where pad C adds a third panel.
        Assert.Contains("state: DeviceSelection", output);
        Assert.Equal(3, Count(Lines(output, "active:")[0], "DevicePanel(Clone)"));
        Assert.Equal(2, Count(output, "Player2 died!"));
        // The second scene line comes after the second kill.
        Assert.Contains("state: PlayerWon", Lines(output, "scene:")[1]);
    }

    [Fact]
    public void EachClickOnScoreAddsOne()
    {
        // The button keeps its own text, and the label counts two clicks.
        Assert.Equal(new[] { "Score", "score: 2" }, Values(Play("click Score\nclick Score\nshow Score\n"), "text"));
    }

    [Fact]
    public void TheFirstPadToJoinBecomesTheFightersPad()
    {
        // B's later join does not replace A.
        string output = Play("pad A\npad B\nstart A 1\nwait 0.1\njoin A 1\njoin B 1\nshow Player1\n");
        Assert.Equal(new[] { "A" }, Values(output, "device"));
    }

    [Fact]
    public void TheGameManagerIsTheOneInstance()
    {
        // Even an empty script starts the game, which prints the manager's greeting.
        Assert.Contains("I am an Game Manager and I am working.)", Play(""));
        var output = new StringWriter();
        // Console is redirected so that messages from the in-process scenes can be checked.
        Console.SetOut(output);
        Program.AddScenes();
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
        GameManager first = GameManager.singleton;
        // Loading StartScene again brings a second manager, which finds the existing singleton and
        // leaves it in place.
        SceneManager.LoadScene("StartScene");
        Engine.Frame();
        Assert.Same(first, GameManager.singleton);
        Assert.Contains("Game Manager singleton already exists!", output.ToString());
    }
}
