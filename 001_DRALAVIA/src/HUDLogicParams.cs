/*
 * Parameter object carrying a single ShowLoadingScreen flag for a logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDLogicParams : CLogicParams
{
    public bool ShowLoadingScreen;
};
