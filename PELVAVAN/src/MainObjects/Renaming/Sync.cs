/*
 * Groups three wait handles, all created unsignaled: interopEvent and shutdownEvent stay set until
 * reset, while interopEventAnswer releases one waiter and then resets itself.
 */
using System.Threading;

namespace PELVAVAN.MainObjects.Renaming
{
    public class Sync
    {
        internal ManualResetEvent interopEvent;
        internal AutoResetEvent interopEventAnswer;
        internal ManualResetEvent shutdownEvent;

        public Sync()
        {
            interopEvent = new ManualResetEvent(false);
            interopEventAnswer = new AutoResetEvent(false);
            shutdownEvent = new ManualResetEvent(false);
        }
    }
}
