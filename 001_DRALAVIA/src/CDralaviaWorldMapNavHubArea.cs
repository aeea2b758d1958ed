/*
 * Hub point that adds a third and fourth exit and path, used as areas 3 and 4.
 */
using UnityEngine;

public class CDralaviaWorldMapNavHubArea : CDralaviaWorldMapNavPoint{

    public Transform m_thirdPoint;
    public Transform m_fourthPoint;

    public Transform[] m_thirdPointNav;
    public Transform[] m_fourthPointNav;
    
}
