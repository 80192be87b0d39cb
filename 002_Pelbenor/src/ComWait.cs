/*
 * Blocks the calling thread until the device link raises its next event or the timeout passes. It
 * listens to Com.ComEventUnsafe when Devices.IsOldCom is set, and to
 * PelbenorCom.StatusUpdatedUnsafe otherwise.
 */
using System;
using System.Threading;

namespace Pelbenor
{
   public class ComWait : IDisposable
   {
      private ManualResetEvent _waitEvent;

      public ComWait()
      {
         _waitEvent = new ManualResetEvent(false);
      }

      public bool Wait()
      {
         return Wait(3000);
      }

      public bool Wait(int time)
      {
         if (_waitEvent == null)
            throw new ObjectDisposedException(GetType().FullName);

         // Reset before subscribing, so only an event raised during this call ends the wait.
         _waitEvent.Reset();

         if (Devices.IsOldCom)
            Com.ComEventUnsafe += Watch;
         else
            PelbenorCom.StatusUpdatedUnsafe += Watch;

         bool r = _waitEvent.WaitOne(time, false);

         if (Devices.IsOldCom)
            Com.ComEventUnsafe -= Watch;
         else
            PelbenorCom.StatusUpdatedUnsafe -= Watch;

         return r;
      }

      public void Dispose()
      {
         if (_waitEvent != null)
         {
            _waitEvent.Dispose();
            _waitEvent = null;
         }
      }

      private void Watch()
      {
         _waitEvent.Set();
      }
   }
}
