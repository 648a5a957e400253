using UnityEngine;
using Game;

/// <summary>
/// An animal on the pen, or the meat it turned into. A living one walks about the pen. Kill turns
/// it to meat (a swipe also records it in the save data; a starved one is meat there already), and
/// a swipe over meat sells it: its sellPrice in coins, the coin effect to the header, and the save
/// slot freed.
/// </summary>
public class Unit : MonoBehaviour
{
	// 状態（保存データでは Dead 未満が生存、Meat が肉）
	public enum State
	{
		None,
		Init,	// 生まれた直後
		Idle,	// 立ち止まり
		Move,	// 歩き
		Dead,	// 肉になる途中
		Kill,	// 倒す指示
		Meat,	// 肉
	}

	private const float BornTime = 0.5f;
	private const float DeadTime = 1.0f;
	private const float MoveSpeed = 1.0f;

	private float m_stateTime;
	private Vector3 m_target;

	public SaveData.UserUnitData SaveUnitData { get; set; }
	public bool IsBorn { get; set; }
	public bool DebugMode { get; set; }
	public State St { get; private set; }

	private GlobalObjects GO
	{
		get { return GlobalObjects.Instance; }
	}

	private void Start()
	{
		if (SaveUnitData != null && SaveUnitData.state >= (int)State.Dead)
		{
			_ToMeat();
		}
		else if (IsBorn)
		{
			_Smoke();
			_SetState(State.Init, BornTime);
		}
		else
		{
			_SetState(State.Idle, Random.Range(1.0f, 4.0f));
		}
	}

	private void Update()
	{
		m_stateTime -= Time.deltaTime;
		switch (St)
		{
		case State.Init:
			if (m_stateTime <= 0.0f)
			{
				_SetState(State.Idle, Random.Range(1.0f, 4.0f));
			}
			break;
		case State.Idle:
			if (m_stateTime <= 0.0f)
			{
				m_target = GO.GC.GetNewItemPosition();
				_Anim(MaterialAnim.AnimNo.Move, m_target.x < transform.position.x ? MaterialAnim.Dir.L : MaterialAnim.Dir.R);
				_SetState(State.Move, 0.0f);
			}
			break;
		case State.Move:
			Vector3 pos = Vector3.MoveTowards(transform.position, new Vector3(m_target.x, m_target.y, transform.position.z), MoveSpeed * Time.deltaTime);
			// 下にいるほど手前
			pos.z = pos.y;
			transform.position = pos;
			if (pos.x == m_target.x && pos.y == m_target.y)
			{
				if (!DebugMode)
				{
					GO.GC.UpdateUnitData(SaveUnitData, pos, State.Idle);
				}
				_Anim(MaterialAnim.AnimNo.Idle, MaterialAnim.Dir.N);
				_SetState(State.Idle, Random.Range(1.0f, 4.0f));
			}
			break;
		case State.Dead:
			if (m_stateTime <= 0.0f)
			{
				_ToMeat();
			}
			break;
		}
	}

	/// <summary>
	/// Kill: a living unit turns to meat (i_isTouch: by the player's swipe), meat is sold by a swipe.
	/// </summary>
	public void SetState(State i_state, bool i_isTouch)
	{
		if (i_state != State.Kill)
		{
			_SetState(i_state, 0.0f);
			return;
		}

		if (St < State.Dead)
		{
			if (!DebugMode && SaveUnitData.state < (int)State.Dead)
			{
				GO.GC.UpdateUnitData(SaveUnitData, transform.position, State.Meat);
			}
			_Smoke();
			_SetState(State.Dead, DeadTime);
		}
		else if (St == State.Meat && i_isTouch)
		{
			_Sell();
		}
	}

	private void _SetState(State i_state, float i_time)
	{
		St = i_state;
		m_stateTime = i_time;
	}

	private void _Anim(MaterialAnim.AnimNo i_anim, MaterialAnim.Dir i_dir)
	{
		MaterialAnim anim = GetComponentInChildren<MaterialAnim>();
		if (anim != null)
		{
			anim.Play(i_anim, i_dir);
		}
	}

	private void _Smoke()
	{
		Instantiate(GO.GetClonePrefab(GlobalObjects.GamePrefab.pfSmoke), transform.position, Quaternion.identity);
	}

	// 肉の見た目にする
	private void _ToMeat()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		GameObject meat = Instantiate(GO.GetClonePrefab(GlobalObjects.GamePrefab.pfImMeat), transform.position, Quaternion.identity);
		meat.transform.parent = transform;
		_SetState(State.Meat, 0.0f);
	}

	// 売却
	private void _Sell()
	{
		if (!DebugMode)
		{
			UserData ud = GO.UD;
			AssetUnitMaster.Data data = GO.UM.GetData(ud.GetUnitInfo(SaveUnitData).unitId);
			ud.AddCoin(data.sellPrice);
			GO.GC.UpdateUnitData(SaveUnitData, Vector3.zero, State.Dead);
			MainHeader header = GO.GC.UIHeader;
			if (header != null)
			{
				header.UnitNum = ud.GetPutCount();
			}
		}
		Instantiate(GO.GetClonePrefab(GlobalObjects.GamePrefab.pfCoin), transform.position, Quaternion.identity);
		_SetState(State.None, 0.0f);
		Destroy(gameObject);
	}
}
