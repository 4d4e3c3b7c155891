/*
 * Drives the character select carousel and the store through clicks and frame steps, then reads
 * labels, saved preferences, cameras and the product ids that IAPManager records as refused or
 * bought. Every test begins with Play.Start, so statics and saved data start new. Play.Restart is
 * used where saved data must be read again at launch. The tests expect a purchase to be refused
 * unless ApproveNextPurchaseForTest named its product first. For that reason they check both the
 * failure popup and what an approval changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The character select carousel, selecting a character, and the purchases.</summary>
public class PurchaseTests
{
    /// <summary>
    /// Goes from the title screen to character select and gives the screen two frames to settle
    /// before handing back its static instance.
    /// </summary>
    static CharacterSelect Open()
    {
        Play.Run("click PlayButton;click CharacterSelectButton;frames 2");
        return CharacterSelect.inst;
    }

    /// <summary>
    /// Each click moves the carousel one character. Twenty frames let the move finish before the
    /// next click or read.
    /// </summary>
    static void Next(int n)
    {
        for (int i = 0; i < n; i++) Play.Run("click NextButton;frames 20");
    }

    /// <summary>
    /// The select button's label shows the centred character's status: Select, Unavailable or
    /// Challenge Mode! in these tests.
    /// </summary>
    static string Price() { return Play.Text("SelectButtonLabel"); }

    /// <summary>
    /// Reads the colour of the first mesh under the i-th character in the row. Unlocked characters
    /// read white and locked ones are darker, as the check after UnlockChar shows.
    /// </summary>
    static Color Shade(CharacterSelect cs, int i)
    {
        return cs.playerLocator.transform.GetChild(i).GetComponentInChildren<MeshRenderer>().material.color;
    }

    /// <summary>
    /// Seconds since 1970 in UTC, the unit the FPPTime stamp is compared in.
    /// </summary>
    static int Now() { return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }

    [Fact]
    public void ChoosingAnUnlockedCharacterDressesThePlayersAndTheRopeAndIsKept()
    {
        Play.Start();
        // Saved before the restart, so that the launch reads this plus-joined list and starts with
        // both characters unlocked.
        PlayerPrefs.SetString("Players", "Chimps+Lemurs");
        Play.Restart();
        Camera main = Camera.main;
        CharacterSelect cs = Open();
        Assert.Equal(GameStates.CHARSELECT, GameController.currentState);
        Assert.False(main.enabled);
        Assert.True(cs.charSelectCam.enabled);
        Assert.Equal("Chimps", Play.Text("CharacterName"));
        Assert.Equal("Select", Price());

        Next(1);
        Assert.Equal("Lemurs", Play.Text("CharacterName"));
        Assert.Equal("Select", Price());
        Play.Run("click SelectButton;frames 2");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.NotNull(Play.Find("StartOfRound"));
        Assert.Null(Play.Find("CharacterSelect"));
        Assert.True(main.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("LastCharacter"));
        // Index 1 matches the saved LastCharacter of 1, the second entry in the carousel.
        GameSkin lemurs = PlayerController.instance.skinInfo[1];
        Assert.Equal("Lemurs1(Clone)", Play.Player(1).characterArt.name);
        Assert.Equal("Lemurs2(Clone)", Play.Player(2).characterArt.name);
        Assert.NotNull(Play.Player(1).transform.Find("LemursTrail(Clone)"));
        Assert.Equal(lemurs.puffColors[0], Play.Player(1).GetComponentInChildren<PFXRecolour>().colors[0].minCol);
        Assert.StartsWith("LemursRope", Rope.instance.m_lineRend.material.name);
        Assert.Equal(lemurs.ropeWidth, Rope.instance.lineWidth);
        Assert.Equal("Lemurs1(Clone)", ShareScreenSet.Inst.characterArt[0].name);
        Assert.Contains("Select", AudioController.PlayedIds);

        // After a relaunch the saved LastCharacter must become the current skin without opening
        // the select screen.
        Play.Restart();
        Assert.Equal(1, PlayerController.currentSkin);
        Assert.Equal("Lemurs2(Clone)", Play.Player(2).characterArt.name);
        Play.NoErrors();
    }

    [Fact]
    public void TheCentredCharacterNamesItselfAndSetsItsButton()
    {
        Play.Start();
        CharacterSelect cs = Open();
        Assert.Equal(Color.white, Shade(cs, 0));
        // Lemurs at index 1 is still locked here, so it is shaded darker than the white Chimps at
        // index 0.
        Assert.Equal(0.196f, Shade(cs, 1).r, 3);
        // Children are in carousel order: 0 Chimps, 1 Lemurs, 6 Dragon, 8 Christmas Elves,
        // matching the Next counts used below.
        LineRenderer dragonRope = cs.playerLocator.transform.GetChild(6).GetComponentInChildren<LineRenderer>();
        Assert.Equal("DragonRope", dragonRope.material.name);
        Assert.Equal(3, dragonRope.positionCount);
        Assert.Equal(0.04f, dragonRope.startWidth, 4);
        Assert.Null(cs.playerLocator.transform.GetChild(1).GetComponentInChildren<LineRenderer>());

        Next(1);
        Assert.Equal("Lemurs", Play.Text("CharacterName"));
        Assert.Equal("Unavailable", Price());
        Assert.Null(Play.Find("EpicPanel"));
        // Once Chimps is no longer centred, its scale drops to 0.4.
        Assert.Equal(0.4f, cs.playerLocator.transform.GetChild(0).localScale.x, 3);

        Next(5);
        Assert.Equal("Dragon", Play.Text("CharacterName"));
        Assert.Equal("Unavailable", Price());
        Assert.NotNull(Play.Find("EpicPanel"));
        // The Dragon rope widens from 0.04 to 0.1 once Dragon is centred.
        Assert.Equal(0.1f, dragonRope.startWidth, 4);

        Next(2);
        Assert.Equal("Christmas Elves", Play.Text("CharacterName"));
        Assert.Equal("Challenge Mode!", Price());
        Assert.Null(Play.Find("EpicPanel"));
        Assert.NotNull(Play.Find("IcyDownload"));
        Play.Run("click IcyDownload");
        Assert.Contains("market://details?id=com.example.game.icy", Application.openedURLs);
        Play.Run("click SelectButton;frames 2");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.NotNull(Play.Find("ChallengeMode"));
        Assert.Null(Play.Find("CharacterSelect"));

        // The challenge panel is closed by hand so the character select button can be clicked
        // again.
        UIHandler.instance.challengeMode.SetActive(false);
        SkinManager.UnlockChar("Lemurs");
        Play.Run("click CharacterSelectButton;frames 2");
        Assert.Equal("Challenge Mode!", Price());
        Assert.Equal(Color.white, Shade(cs, 1));
        // Nine steps back from index 8 is one more than needed. The test expects the carousel to
        // stop at Chimps rather than wrap round.
        for (int i = 0; i < 9; i++) Play.Run("click PreviousButton;frames 20");
        Assert.Equal("Chimps", Play.Text("CharacterName"));
        Assert.Null(Play.Find("IcyDownload"));
        Assert.Equal("Select", Price());
        Play.Run("click BackButton");
        Assert.Equal(GameStates.SOR, GameController.currentState);
        Assert.True(Camera.main != null);
        Play.NoErrors();
    }

    [Fact]
    public void ADraggedCarouselSnapsToTheNearestCharacterWithinTheRow()
    {
        Play.Start();
        CharacterSelect cs = Open();
        RectTransform row = cs.playerLocator.GetComponent<RectTransform>();
        ScrollEndSnap snap = cs.GetComponentInChildren<ScrollEndSnap>();
        // Each pair is where the row is let go and where it must settle. −640 is nearest −600,
        // −730 is nearer −800 than −600, and 930 must come back to 800.
        foreach (float[] drag in new[] { new[] { -640f, -600f }, new[] { -730f, -800f }, new[] { 930f, 800f } })
        {
            snap.OnBeginDrag(new PointerEventData());
            row.anchoredPosition = new Vector2(drag[0], 0f);
            snap.OnEndDrag(new PointerEventData());
            Play.Run("frames 20");
            Assert.Equal(drag[1], row.anchoredPosition.x, 2);
        }
        Assert.Equal("Christmas Elves", Play.Text("CharacterName"));
    }

    [Fact]
    public void UnpaidPurchasesSayPurchaseFailedAndChangeNothing()
    {
        Play.Start();
        // A stamp that must survive every refused purchase below, and is checked near the end.
        PlayerPrefs.SetInt("ChristmasUnlock", 123);
        CharacterSelect cs = Open();
        Next(1);
        Play.Run("click SelectButton");
        Assert.Equal("characters_lemurs", IAPManager.RefusedProducts[0]);
        Assert.Equal("Purchase Failed", Play.Text("PopupText"));
        Play.Run("click OkayButton");
        Assert.Null(Play.Find("Popup"));
        Assert.DoesNotContain("Lemurs", SkinManager.unlockedCharacters);
        Assert.Equal("Unavailable", Price());
        // The character name is lowercased and stripped of spaces and commas to form the product
        // id, so "Big, Bad Wolves" becomes characters_bigbadwolves.
        cs.Purchase("Big, Bad Wolves", 1);
        Assert.Equal("characters_bigbadwolves", IAPManager.RefusedProducts[1]);

        // Refused ids pile up in click order, so this one is at index 2.
        Play.Run("click NoAdsButton");
        Assert.EndsWith("_remove_ads", IAPManager.RefusedProducts[2]);
        Assert.Equal("Purchase Failed", Play.Text("PopupText"));
        Assert.False(PlayerPrefs.HasKey("noAds"));
        Assert.NotNull(Play.Find("NoAdsButton"));

        Play.Run("click OkayButton;click BackButton");
        UIHandler.instance.PopupFPP();
        Play.Run("click BuyOfferButton");
        Assert.EndsWith("_first_purchase_package", IAPManager.RefusedProducts[3]);
        Assert.Equal("Purchase Failed", Play.Text("PopupText"));
        Assert.False(PlayerPrefs.HasKey("HasFPP"));

        Play.Run("click OkayButton;click NoThanksButton");
        UIHandler.instance.AdventSkipUI.SetActive(true);
        Assert.Equal("", Play.Text("ChallengeSkipBuyButtonLabel"));
        Play.Run("click ChallengeSkipBuyButton");
        Assert.Equal("challenge_mode_unlock", IAPManager.RefusedProducts[4]);
        Assert.Equal("Purchase Failed", Play.Text("PopupText"));
        Assert.Equal(123, PlayerPrefs.GetInt("ChristmasUnlock"));
        Assert.Null(Play.Find("ChallengeUnlocked"));
        // After four refusals, nothing may appear in the bought list.
        Assert.Empty(IAPManager.BoughtProducts);
        Play.NoErrors();
    }

    [Fact]
    public void ApprovedPurchasesUnlockRemoveAdsAndClearTheChallengeTimer()
    {
        Play.Start();
        CharacterSelect cs = Open();
        Next(6);
        IAPManager.ApproveNextPurchaseForTest("characters_dragon");
        Play.Run("click SelectButton");
        Assert.Equal("Purchase Successful", Play.Text("PopupText"));
        // Buying a character is expected to also set noAds.
        Assert.Contains("Dragon", PlayerPrefs.GetString("Players"));
        Assert.Equal(1, PlayerPrefs.GetInt("noAds"));
        Assert.Equal(Color.white, Shade(cs, 6));
        Assert.Equal("Select", Price());
        Assert.Null(Play.Find("EpicPanel"));
        Play.Run("click OkayButton;click SelectButton");
        Assert.Equal(6, PlayerPrefs.GetInt("LastCharacter"));

        // Start without keepSave wipes the save, so the noAds from the Dragon purchase is gone for
        // the checks that follow.
        Play.Start();
        RemoteSettings.Load(new Dictionary<string, object> { { "BannerAdsEnabled", true } });
        GameController.instance.Die();
        Assert.True(AdManager.BannerShown);
        Open();
        Play.Run("click NoAdsButton;click OkayButton");
        // The remove-ads id is known only by its suffix, so the id just refused is reused to
        // approve the retry.
        IAPManager.ApproveNextPurchaseForTest(IAPManager.RefusedProducts[0]);
        Play.Run("click NoAdsButton");
        Assert.Equal(1, PlayerPrefs.GetInt("noAds"));
        Assert.False(AdManager.BannerShown);
        Assert.Null(Play.Find("NoAdsButton"));
        // Reopening the screen checks that the button stays hidden, not just that it was hidden
        // once.
        Play.Run("click BackButton;click CharacterSelectButton;frames 2");
        Assert.Null(Play.Find("NoAdsButton"));

        Play.Start();
        PlayerPrefs.SetInt("ChristmasUnlock", 123);
        UIHandler.instance.AdventSkipUI.SetActive(true);
        IAPManager.ApproveNextPurchaseForTest("challenge_mode_unlock");
        Play.Run("click ChallengeSkipBuyButton");
        // An approved challenge unlock deletes the ChristmasUnlock stamp that a refusal leaves in
        // place.
        Assert.False(PlayerPrefs.HasKey("ChristmasUnlock"));
        Assert.NotNull(Play.Find("ChallengeUnlocked"));
        Assert.Contains("UI_Xmas_Alert", AudioController.PlayedIds);
        Assert.Equal("Purchase successful", Play.Text("PopupText"));
        Play.NoErrors();
    }

    [Fact]
    public void TheOfferPopsAtItsRoundAndItsButtonShowsAtOnce()
    {
        Play.Start();
        // With four rounds saved, the next round finished is the fifth, the one that pops the
        // offer.
        PlayerPrefs.SetInt("RoundsPlayed", 4);
        Play.Restart();
        Play.Run("click PlayButton");
        Assert.Null(Play.Find("FPPButton"));
        // Plays one round through to its end with holds, waits and a tap.
        Play.Run("hold 40;frames 30;hold 20;frames 210;tap;frames 5");
        Assert.Equal(5, PlayerPrefs.GetInt("RoundsPlayed"));
        Assert.NotNull(Play.Find("FirstPurchaseOffer"));
        // The stamp must be written at the moment the offer pops, within ten seconds of now.
        Assert.InRange(PlayerPrefs.GetInt("FPPTime"), Now() - 10, Now());
        Assert.NotNull(Play.Find("FPPButton"));
        // A fresh 48-hour countdown reads 47:59:xx, so it starts with 4.
        Assert.StartsWith("4", Play.Text("FPPTimer"));
        Play.Run("click BuyOfferButton");
        Assert.Equal("Purchase Failed", Play.Text("PopupText"));
        Play.Run("click OkayButton;click NoThanksButton");
        Assert.Null(Play.Find("FirstPurchaseOffer"));
        Play.Run("click FPPButton");
        Assert.NotNull(Play.Find("FirstPurchaseOffer"));
        Play.NoErrors();
    }

    [Fact]
    public void TheOfferIsStampedOnceAndItsButtonLastsFortyEightHoursUntilBought()
    {
        Play.Start();
        // The stamp is one hour old, so the offer counts as already stamped.
        int start = Now() - 3600;
        PlayerPrefs.SetInt("FPPTime", start);
        PlayerPrefs.SetInt("RoundsPlayed", 5);
        Play.Restart();
        Assert.Null(Play.Find("FirstPurchaseOffer"));
        UIHandler.instance.PopupFPP();
        Assert.Equal(start, PlayerPrefs.GetInt("FPPTime"));
        Play.Run("click NoThanksButton;click PlayButton");
        Assert.NotNull(Play.Find("FPPButton"));
        string[] left = Play.Text("FPPTimer").Split(':');
        // 48 hours is 172800 seconds. Less the hour already gone, that leaves 169200, and the
        // range allows up to ten seconds of test time.
        Assert.InRange(int.Parse(left[0]) * 3600 + int.Parse(left[1]) * 60 + int.Parse(left[2]), 169190, 169200);

        Play.Run("click FPPButton;click BuyOfferButton;click OkayButton");
        // The id of the offer refused just before is reused to approve the retry.
        IAPManager.ApproveNextPurchaseForTest(IAPManager.RefusedProducts[IAPManager.RefusedProducts.Count - 1]);
        Play.Run("click BuyOfferButton");
        Assert.Equal("Purchase successful!", Play.Text("PopupText"));
        Assert.Equal(1, PlayerPrefs.GetInt("HasFPP"));
        Assert.Equal(1, PlayerPrefs.GetInt("noAds"));
        // The stamp is replaced by 1, a time far more than 48 hours ago, so the button stays
        // hidden after a relaunch.
        Assert.Equal(1, PlayerPrefs.GetInt("FPPTime"));
        Assert.Contains("Dragon", PlayerPrefs.GetString("Players"));
        Assert.Null(Play.Find("FPPButton"));
        Play.Restart();
        Play.Run("click PlayButton");
        Assert.Null(Play.Find("FPPButton"));
        Assert.Contains("Dragon", SkinManager.unlockedCharacters);

        // A stamp of 0 and a stamp 49 hours old must both leave the button hidden.
        foreach (int stamp in new[] { 0, Now() - 49 * 3600 })
        {
            Play.Start();
            PlayerPrefs.SetInt("FPPTime", stamp);
            Play.Restart();
            Play.Run("click PlayButton");
            Assert.Null(Play.Find("FPPButton"));
        }
    }
}
