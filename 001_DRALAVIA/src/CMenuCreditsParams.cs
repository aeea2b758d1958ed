/*
 * Parameters for a credits logic, with gameEndMode false unless it is set.
 */
using UnityEngine;

//Params...
public class CMenuCreditsParams : CLogicParams
{
	public CMenuCreditsParams() 
        {
            gameEndMode = false;
        }

	public bool gameEndMode { get; set; }
}
