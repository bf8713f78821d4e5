/*
 * Copies the sprite from the child named after the current language code, in lower case, onto this
 * object. It does so on start and on every localize event. bUIImage picks a UI Image as the target
 * instead of a SpriteRenderer.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;

public partial class SpriteLocalize : MonoBehaviour 
{
    void Start()
    {
        OnLocalize();
        LocalizationManager.OnLocalizeEvent += OnLocalize;
    }
    void OnDestroy()
    {
        LocalizationManager.OnLocalizeEvent -= OnLocalize;
    }

    void OnLocalize()
    {
        if (gameObject == null)
            return;

        if (transform != null)
        {
            // Code "EN" looks for the child "en"; if there is no such child, the current sprite is
            // kept.
            Transform target = transform.Find(LocalizationManager.CurrentLanguageCode.ToLower());
            if (target != null)
            {
                if (!bUIImage)
                {
                    Sprite sprite = target.GetComponent<SpriteRenderer>().sprite;
                    GetComponent<SpriteRenderer>().sprite = sprite;
                }
                else
                {
                    Sprite sprite = target.GetComponent<SpriteRenderer>().sprite;
                    GetComponent<Image>().sprite = sprite;
                }
            }
        }
    }
    
	
}
