using PELVAVAN.Singletons;
using System.Threading;

namespace PELVAVAN.HelpClasses
{
    /// <summary>
    /// Process-wide flags stored as ints so that Interlocked can be used. CompareExchange with equal
    /// values reads a field atomically and never writes another value back.
    /// </summary>
    class GlobalFlags
    {
        static int isCreatingNewScript_   = 0; // запущенна ли новая процедура создания нового скрипта
        static int isClosingScript_       = 0; // запущена ли процедура закрытия текущего скрипта с сохранением
        static int isOpeningScript_       = 0; // запущена ли процедура открытия

        static int isSessionEnding_       = 0;

        static int isUnhandledErrorOccur_ = 0;


        // Перемнная типа ManualResetEvent, хранит состояние - запущен ли процесс переименования
        static System.Threading.ManualResetEvent runningRenamingProcess_ = new System.Threading.ManualResetEvent(false);


        #region properties
        
        internal static bool isCreatingNewScript
        {
            get
            {
                return 1 == Interlocked.CompareExchange(ref isCreatingNewScript_, 0, 0);
            }
            set
            {
               Interlocked.Exchange(ref isCreatingNewScript_, ( value == true ? 1 : 0 ));
            }
        }

        internal static bool isClosingApplication
        {
           get
            {
                return 1 == Interlocked.CompareExchange(ref isClosingScript_, 0, 0);
            }
            set
            {
               Interlocked.Exchange(ref isClosingScript_, ( value == true ? 1 : 0 ));
            }
        }

        internal static bool isOpeningScript
        {
            get
            {
                return 1 == Interlocked.CompareExchange(ref isOpeningScript_, 0, 0);
            }
            set
            {
               Interlocked.Exchange(ref isOpeningScript_, ( value ? 1 : 0 ));
            }
        }

        internal static bool isSessionEnding
        {
            get
            {
               return 1 == Interlocked.CompareExchange(ref isSessionEnding_, 0, 0);
            }
            set
            {
               Interlocked.Exchange(ref isSessionEnding_, ( value ? 1 : 0 ));
            }
        }
      
       internal static bool isUnhandledErrorOccur
        {
            get
            {
                return 1 == Interlocked.CompareExchange(ref isUnhandledErrorOccur_, 0, 0);
            }
            set
            {
               Interlocked.Exchange(ref isUnhandledErrorOccur_, ( value ) ? 1 : 0);
            }
        }

        internal static ManualResetEvent runningRenamingProcessEvent
        {
            get
            {
                return runningRenamingProcess_;
            }
        }

        #endregion properties

    }
}
