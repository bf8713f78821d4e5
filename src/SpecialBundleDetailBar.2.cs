/*
 * List item that shows one detail image prefab loaded from the special_bundle asset bundle.
 */
using UnityEngine;

public partial class SpecialBundleDetailBar : GameListItem {

	public SpecialBundleDetailBar() {
	}

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
	
	public override string GetName()
	{
		return "SpecialBundleDetailBar_";
	}
	
	public void Init(string strDetailImg)
	{
		// Calling Init again replaces the earlier image instead of stacking a second one.
		if(m_goDetailImg != null)
		{
			GameObject.Destroy(m_goDetailImg);
		}
		
		GameObject go = (GameObject)ABLoader.Load("special_bundle", strDetailImg, typeof(GameObject));
		
		m_goDetailImg = GameObject.Instantiate(go) as GameObject;
		m_goDetailImg.transform.parent = transform;
		
		Vector3 vec = Vector3.zero;
		// A z of -0.01 puts the image just in front of the bar, and ChangeLayers gives it the
		// bar's layer.
		vec.z = vec.z - 0.01f; 
		
		m_goDetailImg.transform.localPosition = vec;
		m_goDetailImg.transform.localScale = Vector3.one;
		
		GameUtil.ChangeLayers(this.gameObject.layer, m_goDetailImg);
	}
	
	private void ChangeColor(float fAlpha)
	{
		GameUtil.UpdateBtnSelected(this.gameObject, fAlpha);
	}

}
