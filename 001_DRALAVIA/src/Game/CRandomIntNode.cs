/*
 * Value node whose output is a fresh Random.Range(Min, MaxExclusive) on each update; with Min 1
 * and MaxExclusive 4 it yields 1, 2 or 3.
 */
using UnityEngine;

using Dralavia.VSL;

namespace Game
{
	[VSLNode("Random Int", "Value Provider/")]
	public class CRandomIntNode : CVSLNode
	{
		[NodeInputContactField("Min")]
		private CIntContact m_InputMin;
		[NodeInputContactField("MaxExclusive")]
		private CIntContact m_InputMax;
		
		[NodeOutputContactField("RandomValue")]
		private CIntContact m_OutputValue;
		
		public override void Update()
		{
			base.Update();
			
			m_OutputValue.Value = Random.Range(m_InputMin.Value, m_InputMax.Value);
		}
	}
}
