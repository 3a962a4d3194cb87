/*
 * Handles the main menu buttons: each one logs an analytics menu event and sends the Interface to
 * the campaign zones, endless survival or multiplayer. Presses are ignored, with no event logged,
 * while the zone screen is up or survival1 is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ifcMainMenu : MonoBehaviour
{
    public Button campaign;
    public Button survival;
    public Button battle;
    public Button multiplayer;
    public Button facebook;

    public void Campaign()
    {
        if (!Interface.instance.zoneScreen && !Interface.instance.survival1.active)
        {
            Analytics.MenuButton(Analytics.MenuButtons.Campana);
            Interface.instance.GoZones(true);
        }
    }
    public void Survival()
    {
        if (!Interface.instance.zoneScreen && !Interface.instance.survival1.active)
        {
            Analytics.MenuButton(Analytics.MenuButtons.Endless);
            Interface.instance.Survival();
        }
    }
    public void Battle()
    {
        if (!Interface.instance.zoneScreen && !Interface.instance.survival1.active)
        {
            Analytics.MenuButton(Analytics.MenuButtons.Battle);
            Interface.instance.Multiplayer();
        }
    }
}
