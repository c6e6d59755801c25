/*
 * Holds level settings entered in the editor; its empty Start runs no logic.
 */
using UnityEngine;

public class mapNeighborhood: MonoBehaviour 
{
	public int[] mapChunksNeighborhood;
	
	public int levelDifficulty = 1;
	
	public string[] currentLevelPageName;
	public string[] currentLevelPageDescription;
	public Texture[] currentLevelPageTexture;
	
	public ship[] discoverShips;
	public building[] discoverBuildings;
	
	void Start () 
	{
	
	}
}
