/*
 * Wraps one instantiated queueIcon plate: the queue id and turn it stands for, the character
 * behind it, and a position that eases toward a target each time Update runs. InitPlate must come
 * first. SetPos returns early while no plate exists, and the size and effect calls use the plate
 * and sprite renderer that InitPlate sets. Destroy removes the plate object.
 */
using UnityEngine;
public class QueueData
{
	public int m_nId;
	
	private GameObject m_Plate;
	private float m_fPosX;
	private float m_fPosTargetX;
	private float m_fPosTargetY;
	private float m_fPosY;
	private float m_fSizeX;
	private float m_fSizeY;
	private float m_fAlpha = 1.0f;
	/// <summary>
	/// Scheduled turn; m_nTurnOffset is a pending shift that is added for display and folded in by
	/// QueList.ConfirmQueue.
	/// </summary>
	public int m_nTurnRun;
	public int m_nTurnOffset;
	private GameCharacter m_gChar;
	private SpriteRenderer m_spriteRenderer;

	internal GameCharacter CHAR {
		get{ return m_gChar; }
	}

	/// <summary>
	/// Sprite height in world units, so it already reflects the current scale.
	/// </summary>
	public float fGetHeight() {
			return m_spriteRenderer.bounds.size.y;
	}


	public float fGetWidth() {
			return m_spriteRenderer.bounds.size.x;
	}

	public void CopyValue(ref QueueData qI)
	{
		qI.m_fPosX = m_fPosX;
		qI.m_fPosTargetX = m_fPosTargetX;
		qI.m_fPosTargetY = m_fPosTargetY;
		qI.m_fPosY = m_fPosY;
		qI.m_fSizeX = m_fSizeX;
		qI.m_fSizeY = m_fSizeY;
	}

	public float sizeY { get { return m_fSizeY; } }

	public void ShowGrow(bool bVal)
	{
		m_Plate.GetComponent<queueIcon>().ShowGrow(bVal);
	}

	public void Rival()
	{
		m_Plate.GetComponent<queueIcon>().Rival();
	}

	public void ShowTarget(int nType)
	{
		m_Plate.GetComponent<queueIcon>().ShowTarget(nType);
	}

	public void InitPlate(int plateId, GameCharacter gcChar, Transform ts, bool bRival = false)
	{
		m_nId = plateId; 
		m_Plate = (GameObject)GameObject.Instantiate(Resources.Load("Battle_UI/QueueIcon/queueIcon"));
		m_Plate.transform.parent = ts;
		m_spriteRenderer = m_Plate.GetComponent<SpriteRenderer>();
		if (bRival)
			Rival ();
		if (gcChar == null)
		{
			m_spriteRenderer.sprite = Resources.Load<Sprite>("icon/battleQueue/itemBag_queue");
		}
		else
			m_spriteRenderer.sprite = gcChar.QICON;

		Vector3 pos = m_Plate.transform.position;
		pos.z = pos.z -0.001f;

		m_Plate.transform.position = pos;
		m_gChar = gcChar;
	}



	public void Update()
	{
		// Both axes move toward their targets at speed 9, then position and scale are reapplied to
		// the plate.
		GameUtil.MoveToLimitWithSpeed(ref m_fPosX, m_fPosTargetX, 9f);
		GameUtil.MoveToLimitWithSpeed(ref m_fPosY, m_fPosTargetY, 9f);
		SetPos(m_fPosX, m_fPosY, m_fSizeX, m_fSizeY);

		// Item plates have no character, so they show only their turn.
		if(m_nId == 100){
			m_Plate.GetComponent<queueIcon>().SetShowTurn (m_nTurnRun,0 ,0, 0);
			return;
		}
		m_Plate.GetComponent<queueIcon>().SetShowTurn (m_nTurnRun+m_nTurnOffset, m_nTurnOffset,(int)m_gChar.chStat.GetAllSpeed(), (int)m_gChar.chStat.SpeedToTick ());


	}

	internal void UpdateTurnRelateEffect() {

		if (m_gChar != null && m_gChar.chStat.TurnRelateEffect != 0)
		{
			// The shift is applied and then grows by the effect, so with an effect of -1 the
			// character's remaining plates move by -1, -2 and -3 in list order.
			m_nTurnRun += m_gChar.chStat.m_TurnRelateEffectCal;
			m_gChar.chStat.m_TurnRelateEffectCal += m_gChar.chStat.TurnRelateEffect;
		}
	}

	public void SetVisible(bool bTrue)
	{
		m_Plate.SetActive(bTrue);
	}
	
	public bool IsNotMove()
	{
		// Truncation counts positions within the same whole unit as arrived; for example, y 2.9
		// against target 2.1 both give 2.
		int nY = (int)m_fPosY;
		int nTargetY = (int)m_fPosTargetY;
		return nY == nTargetY;
	}
	
	public float GetPosTargetX()
	{
		return m_fPosTargetX;
	}
	
	public float GetPosTargetY()
	{
		return m_fPosTargetY;
	}
	
	public float GetPosX()
	{
		return m_fPosX;
	}
	
	public float GetPosY()
	{
		return m_fPosY;
	}
	
	public void SetPosTargetX(float fPosX)
	{
		m_fPosTargetX = fPosX;
	}
	
	public void SetPosTargetY(float fPosY)
	{
		m_fPosTargetY = fPosY;
	}

	public void SetSize(float fSizeX, float fSizeY)
	{
		SetPos(m_fPosX, m_fPosY, fSizeX, fSizeY);
	}
	
	public void SetPos(float fPosX, float fPosY, float fSizeX, float fSizeY)
    {
		if(m_Plate == null){
			return;
		}
		m_fPosX = fPosX;
		m_fPosY = fPosY;
		m_fSizeX = fSizeX;
		m_fSizeY = fSizeY;
		m_Plate.transform.position = new Vector3(fPosX, fPosY, -0.001f);
		m_Plate.transform.localScale = new Vector3(fSizeX, fSizeY, 1);
	}

	public void Destroy()
	{
		Object.Destroy(m_Plate);
	}
}
