/*
 * Credits panel: Show hides the main zones and the options, and Back restores the zones. The other
 * buttons play a click sound and open the studio pages or social pages. Social buttons try the
 * native app link first and fall back to the web page if the game has not regained focus within
 * two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Credits : MonoBehaviour {

    /// <summary>
    /// Shared by all four link coroutines and set by OnApplicationFocus.
    /// </summary>
    bool leftApp = false;

	public void Show()
    {
        Interface.instance.zonesT.parent.gameObject.SetActive(false);
        Interface.instance.options.FullHide();
        gameObject.SetActive(true);
	}

    public void Back()
    {
        gameObject.SetActive(false);
        Interface.instance.zonesT.parent.gameObject.SetActive(true);
        MelvovexAudio.WEvent("click_negative");
    }

    public void Web()
    {
        MelvovexAudio.WEvent("click_positive");
        Application.OpenURL("http://www.studio.example");
    }

    public void WebGarrovex()
    {
        MelvovexAudio.WEvent("click_positive");
        Application.OpenURL("http://www.artist.example");
    }

    public void NormalTwitter()
    {
        MelvovexAudio.WEvent("click_positive");
        StartCoroutine(OpenTwitterPage());
    }

    public void NormalFacebook()
    {
        MelvovexAudio.WEvent("click_positive");
        StartCoroutine(OpenFacebookPage());
    }

    public void NovaTwitter()
    {
        MelvovexAudio.WEvent("click_positive");
        // Runs on Interface.instance, so this coroutine keeps going even if the credits panel is
        // deactivated.
        Interface.instance.StartCoroutine(OpenTwitterPageNova());
    }

    public void VallezoTwitter()
    {
        MelvovexAudio.WEvent("click_positive");
        Interface.instance.StartCoroutine(OpenTwitterPageVallezo());
    }

    IEnumerator OpenFacebookPage()
    {
        leftApp = false;
        Application.OpenURL(ifcOptions.fbNative);
        // Waits in scaled time. If the native link switched apps, focus returns before this
        // resumes and the web link is skipped.
        yield return new WaitForSeconds(2f);
        if (!leftApp)
        {
            Application.OpenURL(ifcOptions.fbWeb);
        }
        leftApp = false;
        yield break;
    }

    IEnumerator OpenTwitterPage()
    {
        leftApp = false;
        Application.OpenURL(ifcOptions.twNative);
        yield return new WaitForSeconds(2f);
        if (!leftApp)
        {
            Application.OpenURL(ifcOptions.twWeb);
        }
        leftApp = false;
        yield break;
    }

    IEnumerator OpenTwitterPageNova()
    {
        leftApp = false;
        Application.OpenURL(ifcOptions.twNativeNova);
        yield return new WaitForSeconds(2f);
        if (!leftApp)
        {
            Application.OpenURL(ifcOptions.twWebNova);
        }
        leftApp = false;
        yield break;
    }

    IEnumerator OpenTwitterPageVallezo()
    {
        leftApp = false;
        Application.OpenURL(ifcOptions.twNativeVallezo);
        yield return new WaitForSeconds(2f);
        if (!leftApp)
        {
            Application.OpenURL(ifcOptions.twWebVallezo);
        }
        leftApp = false;
        yield break;
    }

    void OnApplicationFocus(bool status)
    {
        // Only regaining focus sets the flag; losing focus leaves it unchanged.
        if(status==true)
        {
            leftApp = true;
        }
    }
    

}
