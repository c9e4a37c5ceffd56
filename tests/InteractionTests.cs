/*
 * Checks the table's mouse interaction through the Game fixture. Pointing selects objects that lie
 * on the interactable layer within reach, and a click uses them. Mouse motion turns the camera
 * within limits, and the pause menu stops time and frees the cursor. The signs show live values
 * while facing the camera, and a clicked lantern flashes green. Turn feeds raw mouse axes for one
 * engine step, and AssertSelected checks both marks of a selection: the Outline component and the
 * Selection child.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class InteractionTests
{
    [Fact]
    public void PointingSelectsWhatLiesOnTheLayerWithinReachAndAClickUsesItWithAShake()
    {
        using var game = new Game();
        GameObject lantern = GameObject.Find("Lantern");
        Vector3 seat = Camera.main.transform.position;
        game.Host.Click("Lantern");
        AssertSelected(lantern, true);
        Assert.Equal("Farol", lantern.transform.Find("Selection/Title").GetComponent<TMP_Text>().text);
        Assert.Equal("Una luz cálida sobre la mesa.", lantern.transform.Find("Selection/Description").GetComponent<TMP_Text>().text);
        Assert.Contains("Interacting with: Farol", game.Output);
        // The seat is recorded before the click; a camera more than 0.01 away from it shows the
        // click's shake.
        Assert.True((Camera.main.transform.position - seat).magnitude > 0.01f);
        game.Do("click Score");
        AssertSelected(lantern, false);
        AssertSelected(GameObject.Find("Score"), true);
        // Layer 0 takes the lantern off the interactable layer, so a click on it selects nothing
        // and also clears the Score selection.
        lantern.layer = 0;
        game.Do("click Lantern");
        AssertSelected(lantern, false);
        AssertSelected(GameObject.Find("Score"), false);
        lantern.layer = Scenes.InteractableLayer;
        // Moves the lantern out along the same line to 5.3 units from the seat. There the click
        // neither selects it nor logs a use, so the log still splits into two pieces, meaning one
        // use in all.
        lantern.transform.position = seat + (lantern.transform.position - seat).normalized * 5.3f;
        game.Do("click Lantern");
        AssertSelected(lantern, false);
        Assert.Equal(2, game.Output.Split("Interacting with: Farol").Length);
    }

    [Fact]
    public void TheMouseTurnsTheCameraWithinItsClampsAndItShakesOnlyAtOneLife()
    {
        using var game = new Game();
        Transform camera = Camera.main.transform;
        Vector3 seat = camera.position;
        // Equal and opposite pushes leave yaw at 80 and then at -80. Pitch goes to -50, and the
        // smaller reverse push of -10 brings it to -30.
        Turn(100f, 100f);
        AssertFacing(camera, -50f, 80f);
        Turn(-100f, -10f);
        AssertFacing(camera, -30f, -80f);
        // With two lives, a bust leaves one, and the camera then shakes between 0.001 and 0.09
        // from the seat. The onigiri raises lives to two, and the camera comes back exactly onto
        // the seat.
        game.Set(game.Manager, "playerLives", 2);
        game.Cards.playerScore = 21;
        game.Do("click Draw");
        Assert.Equal(1, game.Manager.PlayerLives);
        Assert.InRange((camera.position - seat).magnitude, 0.001f, 0.09f);
        game.Use(game.Give("Onigiri"));
        Assert.Equal(2, game.Manager.PlayerLives);
        Assert.Equal(seat, camera.position);
    }

    [Fact]
    public void PauseStopsTimeAndFreesTheCursorUntilResumeAndMenuLeavesWithTimeRunning()
    {
        using var game = new Game();
        game.Host.Click("Pause");
        Transform menu = GameObject.Find("PauseMenu").transform;
        Transform camera = Camera.main.transform;
        // The rotation is recorded while paused; mouse input during the pause must change it by
        // less than half a degree.
        Quaternion look = camera.rotation;
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);
        // The menu starts below full size and reaches scale 1 within 0.3 s, even though timeScale
        // is 0.
        Assert.True(menu.localScale.x < 1f);
        Turn(20f, 20f);
        game.Host.Wait(0.3f);
        Assert.Equal(1f, menu.localScale.x, 3);
        Assert.True(Quaternion.Angle(look, camera.rotation) < 0.5f);
        game.Do("press Resume");
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        // Leaving for the main menu from a pause must set timeScale back to 1.
        game.Do("click Pause", "press Menu");
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheSignsShowScoreTargetAndRoundTurnedToTheCamera()
    {
        using var game = new Game();
        game.Do("click Draw", "wait 1", "click Score");
        Assert.True(game.Cards.playerScore > 0);
        Assert.Contains("[text] ScoreText: Puntos: " + game.Cards.playerScore, game.Output);
        Assert.Contains("[text] TargetText: 21", game.Output);
        Assert.Contains("[text] RoundText: Ronda: 0", game.Output);
        game.Cards.scoreToReach = 27;
        game.Set(game.Manager, "RoundsSurvived", 4);
        Transform[] signs = { GameObject.Find("Target").transform, GameObject.Find("Round").transform };
        // Both signs are moved off their places. Within 0.1 s their texts show the new target and
        // round, and each sign faces straight away from the camera: the dot product of its forward
        // with the eye-to-sign direction is above 0.9999.
        foreach (Transform sign in signs) sign.position += new Vector3(0.3f, 0.2f, 0f);
        game.Host.Wait(0.1f);
        Assert.Contains("[text] TargetText: 27", game.Output);
        Assert.Contains("[text] RoundText: Ronda: 4", game.Output);
        Vector3 eye = Camera.main.transform.position;
        foreach (Transform sign in signs)
        {
            Assert.True(Vector3.Dot(sign.forward, (sign.position - eye).normalized) > 0.9999f);
        }
    }

    [Fact]
    public void ClickingTheLanternTintsItGreenForHalfASecond()
    {
        using var game = new Game();
        Material material = GameObject.Find("Lantern").GetComponent<MeshRenderer>().material;
        Color own = material.color;
        game.Host.Click("Lantern");
        Assert.Equal(Color.green, material.color);
        // The lantern is still green at 0.45 s and back to its own color at 0.55 s, which brackets
        // a half-second tint.
        game.Host.Wait(0.45f);
        Assert.Equal(Color.green, material.color);
        game.Host.Wait(0.1f);
        Assert.Equal(own, material.color);
    }

    /// <summary>
    /// Sets both raw mouse axes and then advances the engine by one frame time.
    /// </summary>
    private static void Turn(float x, float y)
    {
        Input.SetAxisRaw("Mouse X", x);
        Input.SetAxisRaw("Mouse Y", y);
        Engine.Step(Host.FrameTime);
    }

    private static void AssertFacing(Transform camera, float pitch, float yaw)
    {
        // Compares the local rotation, so the pitch and yaw are measured relative to the camera's
        // parent, with half a degree of tolerance.
        Assert.True(Quaternion.Angle(camera.localRotation, Quaternion.Euler(pitch, yaw, 0f)) < 0.5f);
    }

    private static void AssertSelected(GameObject target, bool selected)
    {
        Assert.Equal(selected, target.GetComponent<Outline>().enabled);
        Assert.Equal(selected, target.transform.Find("Selection").gameObject.activeSelf);
    }
}
