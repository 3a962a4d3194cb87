/*
 * Fills the result card with the finished level's time, zone name and colour, and level number.
 * For negative level indices it shows the round count instead. It then shows the card and opens
 * the native share sheet with a screenshot, localized text and the store link.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class HShare : MonoBehaviour
{
    public static HShare instance;

    public Camera cam;

    public Text constellation;
    public Text level;
    public Text time;
    public Text time2;

    const int resWidth = 756;
    const int resHeight = 378;

    public void Prepare()
    {
        string _text = Localization.GetText(25);
        // The camera is handed to NPBinding before the share sheet attaches its screenshot.
        NPBinding.shareCam = cam;

        if (Game2.instance.currentLevel.index >= 0)
        {
            time.text = PopupResult.FormatTime(Game2.instance.levelTime);
            time2.text = time.text;
            int _zone = Zone.ZoneIndexForLevel(Game2.instance.currentLevel.index);
            constellation.text = Localization.GetText("zodiac", _zone).ToUpper();
            constellation.color = Interface.instance.contColors[_zone];
            // Level numbers are shown one-based: index 0 reads as level 1.
            level.text = Localization.GetText(1) + " " + (Game2.instance.currentLevel.index + 1);
        }
        else
        {
            time.text = Game2.instance.roundsDone.ToString();
            time2.text = time.text;
            constellation.text = Localization.GetText(2);
            constellation.color = Interface.instance.contColors[0];
            level.text = Localization.GetText(27);
        }

        gameObject.SetActive(true);

		ShareScreenShotUsingShareSheet(_text + " | " + ifcOptions.storeWeb);
    }

    void ShareScreenShotUsingShareSheet(string _text)
    {
        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.Text = _text;
        // An empty array excludes no share targets.
        _shareSheet.ExcludedShareOptions = new eShareOptions[] {};
        _shareSheet.AttachScreenShot();
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    /// <summary>
    /// The share result is ignored.
    /// </summary>
    void FinishedSharing(eShareResult _result)
    {
    }
}
