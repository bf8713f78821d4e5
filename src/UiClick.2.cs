/*
 * Forwards a UI pointer click on this object to m_acClick, passing the object itself; if no
 * callback is set, nothing happens.
 */
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class UiClick : MonoBehaviour,IPointerClickHandler
{
    void Start()
    {
        

    }

    void Update()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {        

        if (m_acClick != null)
        {
            m_acClick(gameObject);
        }

    }
}
