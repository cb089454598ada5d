using UnityEngine;
using DG.Tweening;

/// <summary>
/// 加载界面
/// </summary>
public class LoadingView : ViewBase<LoadingView> {

    // Use this for initialization
    void Start () {
        // After a fixed three-second wait, an ad is requested and the merge scene is loaded; the
        // async load is started without waiting.
        DOTween.Sequence().AppendInterval(3).AppendCallback(() =>
          {
              ControlsBase<AdControl>.Instance.ShowAd("1", null, null);
              SceneManager.Instance.LoadSceneAsync("MergerGameView");
          });
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
