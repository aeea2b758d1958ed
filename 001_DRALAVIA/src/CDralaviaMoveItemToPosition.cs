/*
 * Moves the object along an upward arc toward a target. GoToPosition stores the target, turns
 * movement back on and samples a quadratic Bezier curve into m_curvePoints. Update then steps the
 * object from point to point each frame. The arc starts from wherever the object is at the moment
 * GoToPosition is called.
 */
using UnityEngine;

public class CDralaviaMoveItemToPosition : MonoBehaviour
{
	public float m_itemSpeed = 10f;
	private float m_curveHeight = 4f;            		// Height of Corve
	private Vector3 m_targetPosition = Vector3.zero;    // Position the item moves to
	private int m_curCurvePoint;
	private bool m_canMove = true;
	private int m_curveAccuracy = 15;                 // Higher number, more round, lower number more edgy
	private Vector3[] m_curvePoints;

	// Update is called once per frame
	void Update()
	{
		// A target of exactly Vector3.zero counts as no target, so an object sent to the world
		// origin never moves.
		if (m_targetPosition != Vector3.zero && m_canMove)
		{
			Move();
		}
	}

    public void GoToPosition(Vector3 _pos)
    {
        m_targetPosition = _pos;
		m_canMove = true;
		CalculateCurve();
    }
	private void Move()
	{
		if (m_curvePoints.Length >= 0)
		{
			float _step = m_itemSpeed * Time.deltaTime;

			transform.position = Vector3.MoveTowards(transform.position, m_curvePoints[m_curCurvePoint], _step);

			// A point counts as reached once the object is within 0.1 units of it. After the last
			// point the index goes back to 0 and movement stops until GoToPosition is called
			// again.
			if (Vector3.Distance(transform.position, m_curvePoints[m_curCurvePoint]) < 0.1f)
			{
				m_curCurvePoint += 1;
				if (m_curCurvePoint >= m_curvePoints.Length)
				{
					m_curCurvePoint = 0;
					m_canMove = false;
				}
			}
		}
	}

	private void CalculateCurve()
	{
		m_curvePoints = new Vector3[m_curveAccuracy+1];
		for (int i = 0; i <= m_curveAccuracy; i++)
		{
			float _time = (float)i / (float)m_curveAccuracy;
			Vector3 _positionA = transform.position;
			Vector3 _positionB = m_targetPosition;
			Vector3 _positionAHigh = new Vector3(_positionA.x, _positionA.y+  m_curveHeight, 0f);

			m_curvePoints[i] = CalculateCurve(_positionA, _positionAHigh, _positionB, _time);
		}
	}

	private Vector3 CalculateCurve(Vector3 _startPoint, Vector3 _heighPoint, Vector3 _endPoint, float _time)
	{
		// Example with start (0,0), target (4,0) and height 4: at t = 0.5 the result is 0.25·(0,0)
		// + 0.5·(0,4) + 0.25·(4,0) = (1,2). The arc therefore peaks well below the control point.
		float _timeValue = 1f - _time;

		Vector3 _resultValue = _timeValue * _timeValue * _startPoint;
		_resultValue = _resultValue + 2 * _timeValue * _time * _heighPoint;
		_resultValue = _resultValue + _time * _time * _endPoint;
		return _resultValue;
	}
}
