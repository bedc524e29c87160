/*
 * Plays a slide transition and then changes scene: startAnimation runs a coroutine that fires the
 * slide trigger, waits tempsPause seconds, stops the video, waits that long again and calls
 * changeSceneSuivante(false).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class StartSlide : MonoBehaviour
{

    public Animator slideImage;
    public Animator FadeBlack;
    public ChangeScene _changeScene;
    public float tempsPause = 1f;
    public VideoPlayer leplayervideo;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void startAnimation()
    {
        StartCoroutine(DelayedAnimation());
    }
    private IEnumerator DelayedAnimation()
    {
        slideImage.SetTrigger("startAnimSlide");
        yield return new WaitForSeconds(tempsPause);
        leplayervideo.Stop();
        yield return new WaitForSeconds(tempsPause);
        _changeScene.changeSceneSuivante(false);
    }


}
