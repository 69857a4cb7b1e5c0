/*
 * Holds the application-wide static events that connect the background renaming work with the
 * windows, together with the delegate types they carry. Each event stores its handler list in a
 * private static field that starts as null. The add and remove accessors build a new delegate from
 * the current one and publish it with Interlocked.CompareExchange, so the field is only ever
 * replaced whole. Each RaiseEvent_ method invokes the handlers synchronously on the thread that
 * calls it, so the worker thread that raises rename events also runs their handlers.
 */
using System;
using System.Collections.Generic;

namespace PELVAVAN.HelpClasses
{
   /// <summary>
   /// Static events whose add and remove use compare-and-swap loops, so concurrent subscribers from
   /// any thread never lose each other's handlers.
   /// </summary>
   class InteropServices
   {
      /// <summary>
      /// Argument of InterruptProcessingEvent, telling handlers whether the stop came from the user
      /// or from an error.
      /// </summary>
      internal enum ReasonToStop
      {
         UserRequest   = 0,
         Error         = 1,
      }

      internal delegate void InterruptProcessingDelegate(ReasonToStop reason);
      internal delegate void PreviewFilesCountChangedDelegate(int previewFilesCount);
      /// <summary>
      /// Same shape as FileRenamedDelegate. The handlers in ExecutionWindow treat a null error as
      /// success and a non-null error as a failure for that file.
      /// </summary>
      internal delegate void EvaluateNewNameDelegate(FilesManager.FileInfoData fileData, Exception error);
      internal delegate void FileRenamedDelegate(FilesManager.FileInfoData fileData, Exception error);
      internal delegate void ErrorInGUIOccurDelegate (string errorContent);

      #region Events

      /// <summary>
      /// Null while nothing is subscribed. Delegates are immutable, so every add or remove stores a
      /// new instance here.
      /// </summary>
      private static PreviewFilesCountChangedDelegate previewFilesCountChangedImpl;

      /// <summary>
      /// Shared by all subscribers and not reset by the code here. A subscriber added later gets no
      /// call until the count differs from the last one raised.
      /// </summary>
      static int lastFilesCount = -1;

      internal static event PreviewFilesCountChangedDelegate PreviewFilesCountChangedEvent
      {
         add
         {
            PreviewFilesCountChangedDelegate temp = previewFilesCountChangedImpl;
            PreviewFilesCountChangedDelegate comparand, prev;
            // Retries until no other thread has replaced the delegate between reading it and
            // swapping in the combined one.
            do
            {
               comparand = temp;
               // Delegate.Combine with a null comparand returns value itself, so the first
               // subscriber's delegate becomes the whole list.
               prev = (PreviewFilesCountChangedDelegate)Delegate.Combine(comparand, value);
               // CompareExchange returns what the field held before the call. If that equals
               // comparand, the swap took effect and the loop ends.
               temp = System.Threading.Interlocked.CompareExchange(ref previewFilesCountChangedImpl, prev, comparand);
            }
            while ( temp != comparand );
         }

         remove
         {
            PreviewFilesCountChangedDelegate temp = previewFilesCountChangedImpl;
            PreviewFilesCountChangedDelegate comparand, next;
            do
            {
               comparand = temp;
               // Delegate.Remove returns the list unchanged when value is absent, and returns null
               // when the last handler is removed. ExecutionWindow can remove its EvaluateNewName
               // handler in several places, and only the first removal changes anything.
               next = (PreviewFilesCountChangedDelegate)Delegate.Remove(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref previewFilesCountChangedImpl, next, comparand);
            }
            while ( temp != comparand );
         }

      }

      internal static
      void RaiseEvent_PreviewFilesCountChanged(int previewFilesCount)
      {
         // Repeated counts are dropped, so subscribers see only changes. lastFilesCount starts at
         // -1, so the first real count is always raised.
         if ( lastFilesCount == previewFilesCount )
         {
            return;
         }
         lastFilesCount = previewFilesCount;

         if ( previewFilesCountChangedImpl != null )
         {
            previewFilesCountChangedImpl(previewFilesCount);
         }
      }

      private static EvaluateNewNameDelegate evaluateNewNameImpl;

      /// <summary>
      /// ExecutionWindow subscribes when processing starts. It unsubscribes when name evaluation
      /// finishes, when the run stops, or when startup fails.
      /// </summary>
      internal static event EvaluateNewNameDelegate EvaluateNewNameEvent
      {
         add
         {
            EvaluateNewNameDelegate temp = evaluateNewNameImpl;
            EvaluateNewNameDelegate comparand, prev;
            do
            {
               comparand = temp;
               prev = (EvaluateNewNameDelegate)Delegate.Combine(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref evaluateNewNameImpl, prev, comparand);
            }
            while ( temp != comparand );
         }

         remove
         {
            EvaluateNewNameDelegate temp = evaluateNewNameImpl;
            EvaluateNewNameDelegate comparand, next;
            do
            {
               comparand = temp;
               next = (EvaluateNewNameDelegate)Delegate.Remove(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref evaluateNewNameImpl, next, comparand);
            }
            while ( temp != comparand );
         }
      }

      internal static
      void RaiseEvent_EvaluateNewName(FilesManager.FileInfoData fileData, Exception error)
      {
         // Raise methods call handlers on the caller's thread, which is the worker thread for
         // rename events. The field is read once, so a handler removed meanwhile can't null it.
         EvaluateNewNameDelegate handler = evaluateNewNameImpl;
         if ( null != handler )
         {
            // The call runs every handler in order on this thread. An exception from one handler
            // skips the handlers after it and propagates back to the code that raised the event.
            handler(fileData, error);
         }
      }

      private static FileRenamedDelegate fileRenamedImpl;

      /// <summary>
      /// ExecutionWindow subscribes to this event only after every name has been evaluated, so save
      /// notifications reach it only during the second step.
      /// </summary>
      internal static event FileRenamedDelegate FileRenamedEvent
      {
         add
         {
            FileRenamedDelegate temp = fileRenamedImpl;
            FileRenamedDelegate comparand, prev;
            do
            {
               comparand = temp;
               prev = (FileRenamedDelegate)Delegate.Combine(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref fileRenamedImpl, prev, comparand);
            }
            while ( temp != comparand );
         }

         remove
         {
            FileRenamedDelegate temp = fileRenamedImpl;
            FileRenamedDelegate comparand, next;
            do
            {
               comparand = temp;
               next = (FileRenamedDelegate)Delegate.Remove(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref fileRenamedImpl, next, comparand);
            }
            while ( temp != comparand );
         }

      }

      internal static
      void RaiseEvent_FileRenamed(FilesManager.FileInfoData fileData, Exception error)
      {
         // The field is read into a local once, as in RaiseEvent_EvaluateNewName, so the null
         // check and the call see the same list.
         FileRenamedDelegate handler = fileRenamedImpl;
         if ( handler != null )
         {
            handler(fileData, error);
         }
      }


      private static InterruptProcessingDelegate interruptProcessingImpl;

      /// <summary>
      /// Uses the same compare-and-swap add and remove pattern as the other events. Handlers
      /// receive a ReasonToStop value.
      /// </summary>
      internal static event InterruptProcessingDelegate InterruptProcessingEvent
      {
         add
         {
            InterruptProcessingDelegate temp = interruptProcessingImpl;
            InterruptProcessingDelegate comparand, prev;
            do
            {
               comparand = temp;
               prev = (InterruptProcessingDelegate)Delegate.Combine(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref interruptProcessingImpl, prev, comparand);
            }
            while ( temp != comparand );
         }

         remove
         {
            InterruptProcessingDelegate temp = interruptProcessingImpl;
            InterruptProcessingDelegate comparand, next;
            do
            {
               comparand = temp;
               next = (InterruptProcessingDelegate)Delegate.Remove(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref interruptProcessingImpl, next, comparand);
            }
            while ( temp != comparand );
         }
      }

      internal static
      void RaiseEvent_InterruptProcessing(ReasonToStop reason)
      {
         if ( interruptProcessingImpl != null )
         {
            // The handlers run synchronously on the caller's thread and receive the reason
            // unchanged.
            interruptProcessingImpl(reason);
         }
      }

      private static ErrorInGUIOccurDelegate errorInGUIOccurImpl;

      /// <summary>
      /// Carries only an error text string to its handlers, with no exception object.
      /// </summary>
      internal static event ErrorInGUIOccurDelegate ErrorInGUIOccurEvent
      {
         add
         {
            ErrorInGUIOccurDelegate temp = errorInGUIOccurImpl;
            ErrorInGUIOccurDelegate comparand, prev;
            do
            {
               comparand = temp;
               prev = (ErrorInGUIOccurDelegate)Delegate.Combine(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref errorInGUIOccurImpl, prev, comparand);
            }
            while ( temp != comparand );
         }

         remove
         {
            ErrorInGUIOccurDelegate temp = errorInGUIOccurImpl;
            ErrorInGUIOccurDelegate comparand, next;
            do
            {
               comparand = temp;
               next = (ErrorInGUIOccurDelegate)Delegate.Remove(comparand, value);
               temp = System.Threading.Interlocked.CompareExchange(ref errorInGUIOccurImpl, next, comparand);
            }
            while ( temp != comparand );
         }

      }

      /// <summary>
      /// Does nothing when there are no subscribers. Otherwise every handler receives the same
      /// errorContent string.
      /// </summary>
      internal static
      void RaiseEvent_ErrorInGUIOccur(string errorContent)
      {
         if ( errorInGUIOccurImpl != null )
         {
            errorInGUIOccurImpl(errorContent);
         }
      }

      #endregion Events

   }
}
