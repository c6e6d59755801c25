using UnityEngine;

//anyone docked will give space to their enemies and move home

public class autoUndock : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		bodyInfo myBI = this.gameObject.GetComponent<bodyInfo>();
		if(myBI == null)
		{
			Debug.Log("AutoUndock wrn: " + this.gameObject.name + " doesnt have body info attached!");
		}

	}

	/// <summary>
	/// When this body is destroyed: its docked ships and any player ship orbiting it go home, and
	/// every enemy ship is sent to the AI and given 1,000,000 damage at this position.
	/// </summary>
	void OnDestroy()
	{
		bodyInfo myBI = this.gameObject.GetComponent<bodyInfo>();
		if(myBI)
		{
			for(int j = 0; j < myBI.bodyDockedShips.Length; j++)
			{
				//send docked ships home
				if(myBI.bodyDockedShips[j] != null)
				{
					myBI.bodyDockedShips[j].sendShipTo(myBI.bodyDockedShips[j].homeDockGO);
				}
			}
		}
		//send ships orbiting this body home
		GameObject[] ships = GameObject.FindGameObjectsWithTag("Player");
		for(int i = 0; i < ships.Length; i++)
		{
			shipInfo si = ships[i].GetComponent<shipInfo>();
			if(si && si.getParentBody() && si.getParentBody().GetInstanceID() == this.gameObject.GetInstanceID())
			{
				si.sendShipTo(si.homeDockGO);
			}
		}

		//let enemies know their target is gone
		ships = GameObject.FindGameObjectsWithTag("enemy");
		for(int i = 0; i < ships.Length; i++)
		{
			shipInfo si = ships[i].GetComponent<shipInfo>();
			if(si)
			{
				si.sendShipTo(GameObject.Find("AI"));
				si.stInfo.addDamage(1000000, this.gameObject.transform.position);
			}
		}

	}

}
