using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Holds references to the tip dialog's text and confirm image; it has no behavior of its own.
/// </summary>
public class TipsDialogView : MonoBehaviour {

    public Text m_Content;

    public Image m_SureImg;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
