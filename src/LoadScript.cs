/*
 * Chooses the first scene at launch. While the "demo" preference is not yet 1, it loads Demo and
 * sets the flag; later launches load Game directly. Either way, the coroutine polls each frame
 * until loading finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;

public class LoadScript : MonoBehaviour
{
    AsyncOperation LoadingAsyncOperation;
    IEnumerator LoadYourAsyncScene()
    {
        if (PlayerPrefs.GetInt("demo", 0) == 1)
        {
            LoadingAsyncOperation = SceneManager.LoadSceneAsync("Game");
        }
        else
        {
            LoadingAsyncOperation = SceneManager.LoadSceneAsync("Demo");
            PlayerPrefs.SetInt("demo", 1);
        }

        while (!LoadingAsyncOperation.isDone) //Don't let the Coroutine return until it's finished.
            yield return null;
    }
    public void Start()
    {
        StartCoroutine(LoadYourAsyncScene());
    }

}
