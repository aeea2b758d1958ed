using MoreMountains.CorgiEngine;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Invisible one-way platform hanging under a zipline. It waits until the character lands on
    /// it, then carries the character along the zipline direction until it reaches a zipline end
    /// or the character leaves it.
    /// </summary>
    public class CDralaviaZiplinePlatform : MonoBehaviour, IMovingObject
    {
        /// <summary>
        /// Ride speed in units per second.
        /// </summary>
        public float Speed;
        public Vector2 Direction;

        public Vector3 CurrentSpeed
        {
            get;
            protected set;
        }

        private CorgiController m_Rider;

        public static CDralaviaZiplinePlatform CreateZiplinePlatform(Vector3 _position, float _speed, Vector2 _direction)
        {
            GameObject platformObject = new GameObject("ZiplinePlatform");
            platformObject.layer = CGenerals.LAYER_MOVINGONEWAYPLATFORMS;
            BoxCollider2D platformCollider = platformObject.AddComponent<BoxCollider2D>();
            platformCollider.size = new Vector2(1.0f, 0.1f);
            Rigidbody2D rb = platformObject.AddComponent<Rigidbody2D>();
            rb.isKinematic = true;

            CDralaviaZiplinePlatform platform = platformObject.AddComponent<CDralaviaZiplinePlatform>();
            platform.Speed = _speed;
            platform.SetPosition(_position, _direction);
            return platform;
        }

        /// <summary>
        /// Places the platform for a new ride; it stands still until the character lands.
        /// </summary>
        public void SetPosition(Vector3 _position, Vector2 _direction)
        {
            transform.position = _position;
            Direction = _direction.normalized;
            CurrentSpeed = Vector3.zero;
            gameObject.SetActive(true);
        }

        void Update()
        {
            if (m_Rider == null)
            {
                return;
            }

            CurrentSpeed = Direction * Speed;
            transform.position += CurrentSpeed * Time.deltaTime;
        }

        public void OnControllerLanded(CorgiController Controller)
        {
            if (m_Rider == Controller)
            {
                return;
            }

            m_Rider = Controller;
            CDralaviaCharacterZipline zipline = Controller.GetComponentInChildren<CDralaviaCharacterZipline>();
            if (zipline)
            {
                zipline.ZiplineStart();
            }
        }

        public void OnControllerDetached(CorgiController Controller)
        {
            EndRide();
        }

        void OnTriggerEnter2D(Collider2D _collider)
        {
            if (_collider.GetComponent<CDralaviaZiplineEnd>() != null)
            {
                EndRide();
            }
        }

        /// <summary>
        /// The rider is cleared first: ZiplineEnd detaches the controller, which calls back into
        /// OnControllerDetached.
        /// </summary>
        private void EndRide()
        {
            CorgiController rider = m_Rider;
            m_Rider = null;
            CurrentSpeed = Vector3.zero;
            gameObject.SetActive(false);

            if (rider)
            {
                CDralaviaCharacterZipline zipline = rider.GetComponentInChildren<CDralaviaCharacterZipline>();
                if (zipline)
                {
                    zipline.ZiplineEnd();
                }
            }
        }
    }
}
