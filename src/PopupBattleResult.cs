/*
 * Shows the end-of-battle result for two players. Show compares Game2.instance.p1_points with
 * p2_points to give each side the winner or loser text and its score, and turns nova by 0 or 180
 * degrees. Each side keeps its own pool of star objects: AddStar turns one more on, cloning that
 * side's stub when needed, and Reset turns them all off. Back and Retry play a sound and start a
 * veil transition whose callback hides the popup and cleans the game. Only Back clears onBattle
 * and resets the stars; Retry sets the multiplayer tutorial up again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SymmetriaNS;

public class PopupBattleResult : PopUp {

    public Text p1_label1;
    public Text p1_label2;

    public Text p2_label1;
    public Text p2_label2;

    public static bool onBattle = false;

    public Transform nova;

    public GameObject starStub1;
    public GameObject starStub2;

    public List<GameObject> stars1;
    public List<GameObject> stars2;

    /// <summary>
    /// Turns on one more star for player 2 when _p2 is true, else for player 1. It first reuses the
    /// earliest inactive star in that side's list. Only when every star in the list is active and
    /// fewer than 30 exist does it clone the side's stub under the stub's parent at the stub's
    /// scale. With 30 active stars the call does nothing.
    /// </summary>
    public void AddStar(bool _p2) {

        if (stars1 == null) {
            stars1 = new List<GameObject>(30);
            stars2 = new List<GameObject>(30);
        }

        bool found = false;
        // Counts the active stars seen before the first inactive one; when none is inactive it
        // ends equal to the list's Count.
        int act =0;
        var stars = _p2 ? stars2 : stars1;
        for (int i=0; i<stars.Count; i++) {
            if (stars[i].activeSelf) {
                act++;
                continue;
            }
            else {
                found = true;
                stars[i].SetActive(true);
                break;
            }
        }

        if (!found && act<30) {
            var g = GameObject.Instantiate(_p2 ? starStub2 : starStub1);
            stars.Add(g);
            g.transform.parent = (_p2 ? starStub2 : starStub1).transform.parent;
            g.transform.localScale = (_p2 ? starStub2 : starStub1).transform.localScale;
            g.SetActive(true);
        }
    }

    /// <summary>
    /// Only deactivates the stars; the objects stay in the lists so AddStar can reuse them.
    /// </summary>
    public void Reset() {
        for (int i = 0; i < stars1.Count; i++) {
            stars1[i].SetActive(false);
        }
        for (int i = 0; i < stars2.Count; i++) {
            stars2[i].SetActive(false);
        }
    }

    public override void Show() {
        if (stars1==null) {
            stars1 = new List<GameObject>(30);
            stars2 = new List<GameObject>(30);
        }
        base.Show();

        var winnerText = Localization.GetText("interface", 31);
        var loserText = Localization.GetText("interface", 32);
        // A draw counts as a player 2 win: with 5 points each the comparison is false, so p1 gets
        // the loser text, p2 the winner text, and nova turns 180 degrees.
        p1_label1.text = Game2.instance.p1_points > Game2.instance.p2_points ? winnerText : loserText;
        p2_label1.text = Game2.instance.p1_points > Game2.instance.p2_points ? loserText : winnerText;

        p1_label2.text = Game2.instance.p1_points.ToString();
        p2_label2.text = Game2.instance.p2_points.ToString();

        nova.localRotation = Quaternion.Euler(0f,0f, Game2.instance.p1_points > Game2.instance.p2_points ? 0f : 180f);
        Publi.ShowInterstitial();
    }

    public override void ClickedVeil() {

    }

    public void Back() {

        MelvovexAudio.WEvent("click_negative");
        onBattle = false;
        Interface.instance.StartUberveil(0.5f, 0.5f, ifcIngame.instance.pallete1[0], () => { Hide(true); Game2.instance.Clean(); Interface.instance.UpdateVisible(); Reset(); });
    }

    public void Retry() {

        MelvovexAudio.WEvent("click_positive");
        Interface.instance.StartUberveil(0.5f, 0.5f, ifcIngame.instance.pallete1[0], () => {
            Hide(true); Game2.instance.Clean(); MelvovexAudio.WEvent("enter_game");
            Game2.instance.SetupMultiplayerTutorial();
            Interface.instance.UpdateVisible();

        });
        
    }
}
