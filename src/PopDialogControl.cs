using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens dialogs and toasts under the scene's Canvas.
/// </summary>
public class PopDialogControl : ControlsBase<PopDialogControl>
{
    /// <summary>Instantiates the prefab at path under the Canvas and returns it ("name(Clone)").</summary>
    public GameObject popSecPageDialog(string path)
    {
        GameObject go = GameObject.Instantiate(ResourcesLoad.Load<GameObject>(path));
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
        {
            go.transform.SetParent(canvas.transform, false);
        }
        return go;
    }

    /// <summary>Shows a toast; TipsView fades it and destroys it.</summary>
    public void popTipsView(string text)
    {
        GameObject go = popSecPageDialog("Prefab/Tips/Tips");
        go.transform.Find("content").GetComponent<Text>().text = text;
    }

    /// <summary>Shows a dialog whose sure button runs onSure and then closes it.</summary>
    public GameObject popDiamondDialog(string text, Action onSure)
    {
        GameObject go = popSecPageDialog("Prefab/Tips/TipsDialog");
        TipsDialogView view = go.GetComponent<TipsDialogView>();
        view.m_Content.text = text;
        view.m_SureImg.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (onSure != null)
            {
                onSure();
            }
            GameObject.Destroy(go);
        });
        return go;
    }
}
