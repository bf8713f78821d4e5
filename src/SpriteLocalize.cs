/*
 * Replaces this object's sprite with the one on its child named after the current language code in
 * lowercase. It does this at start and again whenever the localization manager raises its localize
 * event, and it also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpriteLocalize : MonoBehaviour
{
    /// <summary>
    /// True when the target is a UI Image instead of a SpriteRenderer; the child's sprite always
    /// comes from its SpriteRenderer.
    /// </summary>
    public bool bUIImage;

    void Start()
    {
        OnLocalize();

        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalize;
    }

    void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalize;
    }

	void OnLocalize ()
	{
        if (this.gameObject == null)
        {
            return;
        }
        if (this.transform != null)
        {
            string strLanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode.ToLower();

            // If there is no child for the language, the current sprite stays unchanged.
            Transform child = this.transform.Find(strLanguageCode);
            if (child != null)
            {
                if (bUIImage == false)
                {
                    Sprite sprResult = child.GetComponent<SpriteRenderer>().sprite;
                    GetComponent<SpriteRenderer>().sprite = sprResult;
                }
                else
                {
                    Sprite sprResult = child.GetComponent<SpriteRenderer>().sprite;
                    GetComponent<UnityEngine.UI.Image>().sprite = sprResult;
                }
            }
        }
	}
}
