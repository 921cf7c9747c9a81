/*
 * Checks Notificator in the Persistent scene, which the constructor loads and runs for 0.1 before
 * finding Notificator and GameManager; xUnit builds a new instance per test, so each test starts
 * from a fresh load. Tests call SpecificNotify directly and read the clips played and, through
 * Shown, the visible panel text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NotificatorTests : Play
{
    readonly Notificator notificator;
    readonly GameManager gameManager;

    public NotificatorTests()
    {
        SceneManager.LoadScene("Persistent");
        Run(0.1f);
        notificator = Find<Notificator>();
        gameManager = Find<GameManager>();
    }

    /// <summary>
    /// Null while the panel is inactive; otherwise the active one of the big and small texts,
    /// prefixed by its size.
    /// </summary>
    static string Shown => Scenes.NotificationPanel.activeInHierarchy
        ? (Scenes.BigNotification.gameObject.activeInHierarchy ? "big: " + Scenes.BigNotification.text : "small: " + Scenes.SmallNotification.text)
        : null;

    [Fact]
    public void ACodeIsSpokenAsARandomVariantWithItsTextFromTheVoiceTable()
    {
        notificator.forceToUseNotificatorPanel = true;
        Run(0.1f);
        notificator.SpecificNotify("carriera", true, true);
        // A code without a suffix plays one of its numbered variants with a capitalised text;
        // thirty moto calls must reach all three variants, while uno_2, already numbered, plays
        // unchanged.
        Assert.Matches("^carriera_[123]$", Clips.Single());
        Assert.Equal("big: Carriera", Shown);

        for (int i = 0; i < 30; i++)
        {
            Run(1.1f);
            notificator.SpecificNotify("moto", false, true);
        }
        Assert.Equal(new[] { "moto_1", "moto_2", "moto_3" }, Clips.Where(c => c.StartsWith("moto")).Distinct().OrderBy(c => c));
        Assert.Equal("small: Moto", Shown);
        Run(1.1f);
        notificator.SpecificNotify("uno_2", false, true);
        Assert.Equal("uno_2", Clips.Last());
    }

    [Fact]
    public void QueuedNotificationsPlayInOrderOneAfterAnother()
    {
        notificator.SpecificNotify("tre_1", true, true);
        // The sixth argument queues behind the playing clip; each queued one starts 1.1 after the
        // one before.
        notificator.SpecificNotify("due_1", true, true, null, false, true);
        notificator.SpecificNotify("uno_1", true, true, null, false, true);
        Assert.Equal(new[] { "tre_1" }, Clips);
        Run(1.1f);
        Assert.Equal(new[] { "tre_1", "due_1" }, Clips);
        Run(1.1f);
        Assert.Equal(new[] { "tre_1", "due_1", "uno_1" }, Clips);
    }

    [Fact]
    public void AForcedNotificationWaitsOutItsGuardThenInterruptsAndClearsOrTrimsTheQueue()
    {
        notificator.SpecificNotify("tre_1", true, true);
        notificator.SpecificNotify("due_1", true, true, null, false, true);
        notificator.SpecificNotify("uno_1", true, true, null, false, true);
        // Forced by the fifth argument, via_1 does not play over the fresh tre_1 and never plays
        // later. At 0.3, accelera_1, forced with the seventh argument false, plays at once and
        // drops due_1 but keeps uno_1.
        notificator.SpecificNotify("via_1", true, true, null, true);
        Assert.DoesNotContain("via_1", Clips);

        Run(0.3f);
        notificator.SpecificNotify("accelera_1", true, true, null, true, false, false);
        Assert.Equal("accelera_1", Clips.Last());
        Run(2.2f);
        Assert.Equal(new[] { "tre_1", "accelera_1", "uno_1" }, Clips);

        notificator.SpecificNotify("due_2", true, true);
        notificator.SpecificNotify("uno_2", true, true, null, false, true);
        Run(0.3f);
        // With the seventh argument true, via_2 clears the queue, so uno_2 never plays.
        notificator.SpecificNotify("via_2", true, true, null, true, false, true);
        Run(3);
        Assert.Equal(new[] { "tre_1", "accelera_1", "uno_1", "due_2", "via_2" }, Clips);
    }

    [Fact]
    public void VoiceIsUsedInAudiogameOrDyslexiaModeAndThePanelInARaceForDeafOrDyslexicPlayers()
    {
        // With both modes off nothing is spoken or shown; dislexicMode alone brings the voice but
        // no panel outside a race.
        gameManager.blindMode = false;
        gameManager.dislexicMode = false;
        Run(0.1f);
        notificator.SpecificNotify("uno_1", true, true);
        Assert.Empty(Clips);
        Assert.Null(Shown);

        gameManager.dislexicMode = true;
        Run(1.1f);
        notificator.SpecificNotify("due_1", true, true);
        Assert.Equal(new[] { "due_1" }, Clips);
        Assert.Null(Shown);

        // In a race not yet started, with blindMode off, the panel shows the small text and no
        // clip plays.
        Race(start: false);
        Find<GameManager>().blindMode = false;
        Run(1.1f);
        Find<Notificator>().SpecificNotify("tre_1", false, true);
        Assert.Equal("small: Tre", Shown);
        Assert.DoesNotContain("tre_1", Clips);
    }

    [Fact]
    public void WithoutAClipANotificationLastsAsLongAsItsTextTakesToRead()
    {
        // The padded word reads for 1.1 to three decimals; with no clip the panel stays up at 1.0
        // and is gone by 1.2.
        Assert.Equal(1.1f, notificator.getTextDuration("  ciao "), 3);
        notificator.forceToUseNotificatorPanel = true;
        Run(0.1f);
        notificator.SpecificNotify("carriera_1", false, false);
        Run(0.9f);
        Assert.Equal("small: Carriera", Shown);
        Run(0.2f);
        Assert.Null(Shown);
    }
}
