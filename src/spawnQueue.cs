/*
 * Builds and steps through enemy waves, each a ship type and count released on a countdown.
 * dispatchQueue advances to the next wave and freezes the timer until finalizeDispatch restarts it
 * with a random jitter. While frozen, getQueueType and getQueueNum describe the wave just passed.
 */
using UnityEngine;

public class spawnQueue
{
	public int[] qType;
	public int[] qNum;
	private int currentInQueue;
	public int spawnInProgressCount = -1;
	
	private float qTimeToSpawn = 1.0f;
	public float qSpawnTimer = 1.0f;
	public float timeToDelayedSpawn = -1.0f;
	
	private bool isFrozen;
	
	public Texture enemyTex;
	
	public bool qFinished = false;
	
	public spawnQueue(int difficulty, float spawnTime, int iconType)
	{
		if (iconType == 0) {
			enemyTex = (Texture) Resources.Load("icon_en_sp");
		} else {
			enemyTex = (Texture) Resources.Load("icon_en_rsp");	
		}
		
		// E.g. spawnTime 20 with iconType 1 gives 60 seconds per wave.
		qTimeToSpawn = spawnTime + 30 + 10 * iconType;
		qSpawnTimer = qTimeToSpawn;
		
		int queueLenght = Mathf.Clamp(3*difficulty, 1, 15);
		
		qType = new int[queueLenght];
		qNum = new int[queueLenght];
		
		for (int i = 0; i < qType.Length; i++) {
			bool bigger = false;
			// Every third wave after the first is bombers. Counts of 5 or more become one to three
			// squadrons: difficulty 5 gives 15 waves, and wave 14 gets sqrt(34), truncated to 5,
			// so one warfighter squadron.
			qNum[i] = Mathf.Clamp((int) Mathf.Sqrt(2*i+1+difficulty), 1, 15);
			
			if (i != 0 && i % 3 == 0) {
					if (qNum[i] < 5) {
						qType[i] = (int)ship.enemy_bomber;	
					} else {
						bigger = true;
						qType[i] = (int)ship.squadron_enemy_bomber;
					}
			} else {
					if (qNum[i] < 5) {
						qType[i] = (int)ship.enemy_warfighter;		
					} else {
						bigger = true;	
						qType[i] = (int)ship.squadron_enemy_warfighter;
					}
			}	
			if (bigger) {
					if (qNum[i] > 14 ) {
						qNum[i] = 3;
					} else if (qNum[i] > 9) {
						qNum[i] = 2;
					} else {
						qNum[i] = 1;
					}
			}
		}
		currentInQueue = 0;
	}
	
	public bool dispatchQueue()
	{
		if (currentInQueue < qType.Length - 1) {
			currentInQueue++;
			isFrozen = true;
			return true;
		}
		qFinished = true;
		return false;
	}
	
	public void finalizeDispatch()
	{
		// The jitter accumulates, so the interval drifts by up to 3 seconds per wave.
		qTimeToSpawn += Random.Range(-3f,3f);
		qSpawnTimer = qTimeToSpawn;
		isFrozen = false;	
	}
	
	public bool updateSpawnTimers(float timeDelta)
	{
		if (!isFrozen) {
			qSpawnTimer -= timeDelta;
			if (qSpawnTimer <= 0) {
				return true;	
			}
			return false;
		}
		// Stays true while frozen, until finalizeDispatch.
		return true;
	}
	
	public float getQueueProgress()
	{
		// E.g. 45 of 60 seconds left gives 0.25.
		return Mathf.Clamp(1 - (qSpawnTimer) / (qTimeToSpawn), 0.01f, 1);	
	}
	
	public float getQueueTotalProgress()
	{
		return ( ((float) currentInQueue) + getQueueProgress()) / (qType.Length);	
	}
	
	public int getQueueType()
	{
		if (isFrozen) {
			if (currentInQueue == 0) {
				return -1;
			} else {
				return qType[currentInQueue - 1];	
			}
		} else {
			if (currentInQueue >= qType.Length-1) {
				return -1;
			} else {
				return qType[currentInQueue];	
			}
		}
	}
	
	public int getQueueNum()
	{
		if (isFrozen) {
			return qNum[currentInQueue - 1];
		} else {
			return qNum[currentInQueue];	
		}
	}
}
