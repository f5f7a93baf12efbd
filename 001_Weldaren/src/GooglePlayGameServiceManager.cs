/*
 * Signs in to Google Play Games and stores the outcome in SaveData under "google_login" so that
 * the next launch can sign in on its own. Start runs the sign-in coroutine when that stored flag
 * is true. The static mSingIn flag set here is what the achievement reporter checks before it
 * sends anything.
 */
using UnityEngine;
using GooglePlayGames;
using System;
using System.Collections;
using System.Collections.Generic;

public class GooglePlayGameServiceManager : MonoBehaviour {

    public bool mAutoSignIn = true;

    public static bool mSingIn = false;
    
    // Use this for initialization
    void Start () {
        Debug.Log("GooglePlayGameServiceManager : Start");

        LogManager.instance.d("GooglePlayGameServiceManager : Start");

        if (mAutoSignIn && SaveData.instance.isExist("google_login"))
        {
            // bool.Parse throws unless the stored string is "true" or "false", in any letter case.
            bool autoSignIn = bool.Parse((string)SaveData.instance.read("google_login"));
            if (autoSignIn)
                StartCoroutine(GooglePlayPlusSignIn());
        }
    }

    public void GooglePlayGamesActivate()
    {
        PlayGamesPlatform.Activate();
    }


    public IEnumerator SignIn()
    {
        return GooglePlayPlusSignIn();
    }

    public IEnumerator GooglePlayPlusSignIn(){
        LogManager.instance.d("GooglePlayPlusSignIn");

        bool end = false;
        bool rtn = false;

        // The flag is set to false and saved before authenticating, so a failed or interrupted
        // attempt never leaves auto sign-in on.
        SaveData.instance.write("google_login", "false");
        if (!SaveData.instance.save()) throw new HttpException(new HttpError(HttpError.ERROR.CANNOT_SAVE_FILE, "cannot save"));
        
		LogManager.instance.d("GooglePlayPlusSignIn : login_init");
		PlayGamesPlatform.Activate();  

		LogManager.instance.d("GooglePlayPlusSignIn : platform active");  

		Social.localUser.Authenticate((bool success) => {
			if(success){
				LogManager.instance.d("GooglePlayPlusSignIn : success");

                mSingIn = true;
                rtn = true;
                end = true;

                SaveData.instance.write("google_login", "true");
                if (!SaveData.instance.save()) throw new HttpException(new HttpError(HttpError.ERROR.CANNOT_SAVE_FILE, "cannot save"));
            }else{
				LogManager.instance.d("GooglePlayPlusSignIn : false");

                mSingIn = false;
                rtn = false;
                end = true;
            }
		});


		// Authenticate answers through the callback, so this polls each frame until the callback
		// sets end.
		while (!end)
        {
            yield return null;
        }

        // The last value the enumerator yields is the sign-in result as a boxed bool.
        yield return rtn;
    }

    public void GooglePlayGamesSignOut()
    {
        // Does nothing unless signed in. The cast needs PlayGamesPlatform to be the active Social
        // platform.
        if(mSingIn)
        {
            ((PlayGamesPlatform)Social.Active).SignOut();
            mSingIn = false;
            SaveData.instance.write("google_login", "false");
            SaveData.instance.save();
        }
    }

    public void GooglePlayGamesShowAchievement()
    {
        Social.ShowAchievementsUI();
    }
}
