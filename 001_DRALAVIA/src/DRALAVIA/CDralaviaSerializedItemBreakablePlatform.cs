/*
 * State holder that records only whether a breakable platform was activated.
 */
namespace DRALAVIA
{
    public class CDralaviaSerializedItemBreakablePlatform : CDralaviaObjectState
    {
        public bool Activated { get; set; }
    }
}
