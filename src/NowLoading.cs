using UnityEngine;
using UnityEngine.UI;

// Token: 0x02000B49 RID: 2889
public class NowLoading : MonoBehaviour
{
	// Token: 0x06004976 RID: 18806 RVA: 0x00023B15 File Offset: 0x00021F15
	private void Start()
	{
	}

	// Token: 0x06004977 RID: 18807 RVA: 0x00023B15 File Offset: 0x00021F15
	private void Update()
	{
	}

	// Token: 0x06004978 RID: 18808 RVA: 0x001F104C File Offset: 0x001EF44C
	internal void SetFadeAlpha(float fFadeAlpha)
	{
		// Only alpha is changed; the fade image keeps its colour, and 0 makes it fully clear while
		// 1 makes it fully opaque.
		Color color = base.transform.Find("Canvas/fade").GetComponent<Image>().color;
		color.a = fFadeAlpha;
		base.transform.Find("Canvas/fade").GetComponent<Image>().color = color;
	}
}
