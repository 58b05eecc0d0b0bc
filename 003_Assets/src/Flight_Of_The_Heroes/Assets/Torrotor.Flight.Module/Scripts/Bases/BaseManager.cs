using HeroVisionCore.Engine.Manager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Torrotor.Framework.AssetBundle;

public class BaseManager : Manager<BaseManager>
{
	[SerializeField] private AssetPath opBaseRepairedPath;
	[SerializeField] private AssetPath opBaseDestroyedPath;
	[SerializeField] private AssetPath op2BasesRemainPath;
	[SerializeField] private AssetPath op1BaseRemainsPath;
	[SerializeField] private AssetPath opDefensesLostPath;

	private int indexBase;
	private int numberDefensePointDead = 0;
	private int propertyBlockIsHealing;
	private int numberDefensePoint = 0;


	private bool inHealingPower;
	private float totalHealPointToAdd;
	private float healPointForBase;
	private float healToAdd;
	private int currentHealing;
	private int firstBase;
	private float timeByBase;
	private float byBaseTimer;
	private int healValue;
	[SerializeField] private int differenceForHealing = 250;

	private struct ClosestPointInfo
	{
		public Base closest;
		public float distance;
		public ClosestPointInfo(Base closest, float distance)
		{
			this.closest = closest;
			this.distance = distance;
		}
	}

	private List<Base> defensePoints = new List<Base>();
	private List<Base> defensePointsReset = new List<Base>();
	private List<Base> enemyPoints = new List<Base>();


	private int indexCurrentLowest = -1;

	public int PropertyBlockIsHealing
	{
		get { return propertyBlockIsHealing; }
	}

	public List<Base> DefensePoints
	{
		get { return defensePoints; }
	}

	public List<Base> EnemyPoints
	{
		get { return enemyPoints; }
	}

	public List<Base> ActiveEnemyPoints
	{
		get { return enemyPoints.FindAll(x => !x.IsDeath).ToList(); }
	}

	public bool HasBases
	{
		get { return defensePoints != null && defensePoints.Count > 0; }
	}

	public int NumberDefensePoints
	{
		get { return numberDefensePoint; }
	}

	public void NewGame()
	{
		numberDefensePointDead = 0;
		numberDefensePoint = 0;

		defensePoints = new List<Base>();
		defensePointsReset = new List<Base>();
		enemyPoints = new List<Base>();
	}

	public void RegisterNewBase(Base newBase, bool isEnemyBase)
	{
		if (!isEnemyBase)
		{
			if (!defensePoints.Contains(newBase))
			{
				newBase.OnDied += OnBaseDied;

				defensePoints.Add(newBase);
				defensePointsReset.Add(newBase);
				numberDefensePoint = defensePoints.Count + enemyPoints.Count;
			}
		}

		if(isEnemyBase)
		{
			if(!enemyPoints.Contains(newBase))
			{
				newBase.OnDied += OnBaseDied;

				enemyPoints.Add(newBase);
				defensePointsReset.Add(newBase);
				numberDefensePoint = defensePoints.Count + enemyPoints.Count;
			}
		}
	}

	public void DestroyPortails()
	{
		foreach(var portal in enemyPoints)
			portal.Hit(portal.HealthPoints, Vector3.one);
	}

	private void Start()
	{
		propertyBlockIsHealing = Shader.PropertyToID("isHealing");
	}

	private void OnBaseDied(object baseObject)
	{
		if(Manager<GameManager>.Instance.CurrentLevel == 10 && !Manager<GameManager>.Instance.IsEndlessMode)
		{
			numberDefensePointDead++;

			if(numberDefensePointDead >= enemyPoints.Count)
				GameplayManager.Instance.GameWon();
		}
		else if((Manager<GameManager>.Instance.CurrentLevel == 9 || Manager<GameManager>.Instance.CurrentLevel == 8) && !Manager<GameManager>.Instance.IsEndlessMode)
		{
			if(((Base)baseObject).IsEnemyBase)
				GameplayManager.Instance.EndLevelWithPortals(true);
		}
		else
		{
			if(enemyPoints.Contains(baseObject as Base))
				return;

			++numberDefensePointDead;
			numberDefensePoint = defensePoints.Count - numberDefensePointDead;

			if(numberDefensePointDead >= defensePoints.Count)
				StartCoroutine(WaitForGameOver());

			StartCoroutine(OnBaseDiedVoice());
		}
	}

	private IEnumerator OnBaseDiedVoice()
	{
		int nbDefensePoint = defensePoints.Count - numberDefensePointDead;

		if(nbDefensePoint == 0)
		{
			if(!opDefensesLostPath.IsNullOrEmpty())
				StartCoroutine(GameplayManager.Instance.PlayVoice(opDefensesLostPath, 5));

		}
		else
		{
			if (!opBaseDestroyedPath.IsNullOrEmpty())
			{
				yield return GameplayManager.Instance.PlayVoice(opBaseDestroyedPath, 5);

				yield return Yielders.WaitForSeconds(GameplayManager.Instance.PlayedVoices[opBaseDestroyedPath].Asset.subItems[0].audioClip.length);
			}
			if (nbDefensePoint == 2)
			{
				if(!op2BasesRemainPath.IsNullOrEmpty())
					StartCoroutine(GameplayManager.Instance.PlayVoice(op2BasesRemainPath, 5));
			}
			else
            {
				if(!op1BaseRemainsPath.IsNullOrEmpty())
					StartCoroutine(GameplayManager.Instance.PlayVoice(op1BaseRemainsPath, 5));
            }
		}
	}

	public void UnregisterBase(Base target)
	{
		if(defensePoints.Contains(target))
		{
			target.OnDied -= OnBaseDied;
			defensePoints.Remove(target);
		}

		if (enemyPoints.Contains(target))
		{
			target.OnDied -= OnBaseDied;
			enemyPoints.Remove(target);
		}
	}

	public void Reset()
	{
		if (GameplayManager.Instance.NbMarkerFound == 0)
			return;

		if (defensePoints == null)
			defensePoints = new List<Base>();
		else
			defensePoints.Clear();

		if (enemyPoints == null)
			enemyPoints = new List<Base>();
		else
			enemyPoints.Clear();

		for (int i = 0; i < defensePointsReset.Count; i++)
		{
			defensePointsReset[i].gameObject.SetActive(true);
			defensePointsReset[i].StartNewLevel();
			if (defensePointsReset[i].EnemyCanAttack)
				defensePoints.Add(defensePointsReset[i]);
			else
				enemyPoints.Add(defensePointsReset[i]);
		}

		numberDefensePointDead = 0;

		if (defensePoints != null)
		{
			for (int i = defensePoints.Count - 1; i >= 0; i--)
			{
				defensePoints[i].Reset();
			}
			
		}

		if (enemyPoints != null)
		{
			for (int i = enemyPoints.Count - 1; i >= 0; i--)
			{
				enemyPoints[i].Reset();
			}
		}

		numberDefensePoint = defensePoints.Count + enemyPoints.Count;
	}

	public void ShowBases()
	{
		for (int i = 0; i < defensePoints.Count; i++)
		{
			defensePoints[i].ShowModel();
		}
	}

	public Base GetClosest(Vector3 pos)
	{
		if ((defensePoints == null && enemyPoints == null) || numberDefensePoint == 0)
			return null;

		ClosestPointInfo BaseClosest = ClosestPoint(pos, defensePoints);
		ClosestPointInfo portalClosest = ClosestPoint(pos, enemyPoints);

		return BaseClosest.distance <= portalClosest.distance ? BaseClosest.closest : portalClosest.closest;
	}

	public int GetLowestDefensePointIndex()
	{
		if (defensePoints == null || defensePoints.Count == 0)
			return -1;

		if (indexCurrentLowest >= defensePoints.Count)
			indexCurrentLowest = -1;

		if (indexCurrentLowest != -1 && defensePoints[indexCurrentLowest].HealthPoints == defensePoints[indexCurrentLowest].TotalHealhPoints)
			indexCurrentLowest = -1;

		int lowest = -1;

		if (indexCurrentLowest != -1 && defensePoints[indexCurrentLowest].IsDeath)
			indexCurrentLowest = -1;

		if (indexCurrentLowest == -1)
		{
			for (int i = 0; i < defensePoints.Count; i++)
			{
				if (defensePoints[i].IsDeath)
					continue;

				if (defensePoints[i].HealthPoints < defensePoints[i].TotalHealhPoints)
				{
					if (lowest == -1 || defensePoints[i].HealthPercent < defensePoints[lowest].HealthPercent)
						lowest = i;
				}
			}
		}
		else
		{
			lowest = indexCurrentLowest;
			for (int i = 0; i < defensePoints.Count; i++)
			{
				if (defensePoints[i].IsDeath)
					continue;

				if (i != indexCurrentLowest && defensePoints[i].HealthPoints < defensePoints[i].TotalHealhPoints)
				{
					if (defensePoints[i].HealthPercent < defensePoints[lowest].HealthPercent)
					{
						lowest = i;
					}
				}
			}
		}

		if (lowest != -1)
		{
			indexCurrentLowest = lowest;
			return indexCurrentLowest;
		}
		else
		{
			return -1;
		}
	}

	public int GetDefensePointsHealth()
	{
		int health = 0;

		for (int i = 0; i < defensePoints.Count; i++)
		{
			health += defensePoints[i].HealthPoints;
		}

		return health;
	}

	public void StartHealing(float healValue, float healTimeByBase)
	{
		currentHealing = GetLowestDefensePointIndex();

		if (currentHealing == -1)
			return;
		
		inHealingPower = true;
		totalHealPointToAdd = healValue;
		timeByBase = healTimeByBase;
		byBaseTimer = timeByBase;

		firstBase = currentHealing;
		SetHealForBase();
		defensePoints[currentHealing].SetHealEffect(true);
	}

	public void StopHealing()
	{
		inHealingPower = false;

		defensePoints[currentHealing].SetHealEffect(false);
	}

	public void Heal(float healValue)
	{
		int currentHealing = GetLowestDefensePointIndex();
		if (currentHealing == -1)
			return;

		int value = (int)(defensePoints[currentHealing].TotalHealhPoints * healValue);

		//Achievement
		if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[15].AddProgression(value))
			Manager<AchievementManager>.Instance.NewAchievement = 15;
		if (Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements[16].AddProgression(value))
			Manager<AchievementManager>.Instance.NewAchievement = 16;

		defensePoints[currentHealing].Heal((int)(defensePoints[currentHealing].TotalHealhPoints * healValue));
	}

	public void EndHealVoice()
	{
		StartCoroutine(WaitPlayEndQuotes());
	}

	private IEnumerator WaitPlayEndQuotes()
	{
		if (GameplayManager.Instance.IsDefenseRepairActivatedPlaying())
		{
			yield return Yielders.WaitForSeconds(GameplayManager.Instance.CurrentAudioItem.AudioItem.subItems[0].audioClip.length);
		}

		if (!opBaseRepairedPath.IsNullOrEmpty())
		{
			StartCoroutine(GameplayManager.Instance.PlayVoice(opBaseRepairedPath, 9));
		}
	}

	private void Update()
	{
		HealingPower();
	}

	private void OnDestroy()
	{
		if (defensePoints != null)
		{
			for (int i = 0; i < defensePoints.Count; i++)
			{
				defensePoints[i] = null;
			}

			defensePoints.Clear();
		}
	}
	
	private ClosestPointInfo ClosestPoint(Vector3 pos, List<Base> points)
	{
		ClosestPointInfo closestInfo = new ClosestPointInfo(null, float.MaxValue);

		if (points == null)
			return closestInfo;

		Base closest = null;
		float currentDistance = float.MaxValue;
		float newDistance = 0;

		for (int i = 0; i < points.Count; i++)
		{
			if (closest == null)
			{
				currentDistance = Vector3.Distance(points[i].transform.position, pos);
				closest = points[i];
			}
			else
			{
				if (closest.IsDeath == false && points[i].IsDeath == true)
					continue;

				newDistance = Vector3.Distance(points[i].transform.position, pos);

				if ((closest.IsDeath == true && points[i].IsDeath == false) || newDistance < currentDistance)
				{
					currentDistance = newDistance;
					closest = points[i];
				}
			}
		}

		closestInfo.closest = closest;
		closestInfo.distance = currentDistance;

		return closestInfo;
	}

	private void SetHealForBase()
	{
		healPointForBase = defensePoints[currentHealing].TotalHealhPoints - defensePoints[currentHealing].HealthPoints;

		if (healPointForBase >= totalHealPointToAdd)
			healPointForBase = totalHealPointToAdd;

		totalHealPointToAdd -= healPointForBase;
	}

	private void HealingPower()
	{
		if (!inHealingPower)
			return;

		byBaseTimer -= Time.deltaTime;
		healToAdd += Time.deltaTime * healPointForBase / timeByBase;

		healValue = (int)healToAdd;

		if (healValue >= 1)
		{
			defensePoints[currentHealing].Heal(healValue);
			healToAdd -= healValue;
		}

		if (byBaseTimer <= 0)
		{
			byBaseTimer = timeByBase;

			defensePoints[currentHealing].SetHealEffect(false);
			int newIndex = GetLowestDefensePointIndex();

			if (newIndex != -1 && totalHealPointToAdd > 0)
			{
				currentHealing = newIndex;
				SetHealForBase();
				defensePoints[currentHealing].SetHealEffect(true);
			}
			else
			{
				inHealingPower = false;

#if UNITY_EDITOR
				Debug.Log("End healing before using all the heal point, GG");
#endif
			}
		}
	}

	private IEnumerator WaitForGameOver()
	{
		yield return Yielders.WaitForSeconds(5f);

		if (numberDefensePointDead >= defensePoints.Count)
			GameplayManager.Instance.BaseDestroyGameOver();
	}

	public void ReactivateCollider()
	{
		foreach (var point in enemyPoints)
		{
			Megatron mega = point.GetComponentInChildren<Megatron>();
			if(mega != null)
			{
				mega.ShowCollider(true);
				continue;
			}
			else
			{
				PortalPoint portal = point.GetComponentInChildren<PortalPoint>();
				if(portal != null)
					portal.ShowCollider(true);
				continue;
			}
		}
	}

	public void DeactivateCollider()
	{
		foreach (var point in enemyPoints)
		{
			if(point.GetLockInfo().isTagged)
			{
				Megatron mega = point.GetComponentInChildren<Megatron>();
				if (mega != null)
				{
					mega.ShowCollider(false);
					continue;
				}
				else
				{
					PortalPoint portal = point.GetComponentInChildren<PortalPoint>();
					if (portal != null)
						portal.ShowCollider(false);
					continue;
				}
			}
		}
	}
}
