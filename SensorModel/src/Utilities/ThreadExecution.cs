/*
 * Runs a supplied method on a new dedicated thread and reports start, completion and failure
 * through a Dispatcher. Each report is queued with BeginInvoke at Background priority, so the
 * worker never waits for the callbacks to run.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Utilities
{
    public class ThreadExecution
    {
        public delegate void ExecutionDelegate();

        private ExecutionDelegate m_executeMethod;
        private SensorModel.DelegateBoolArg m_reportBegin;
        private SensorModel.DelegateBoolArg m_reportComplete;
        private ReportErrorDelegate m_reportError;
        private Dispatcher m_dispatcher;

        public ThreadExecution(Dispatcher dispatcher, ExecutionDelegate executeMethod, SensorModel.DelegateBoolArg reportCompleteCallBack, ReportErrorDelegate errorDel)
        {
            m_dispatcher = dispatcher;
            m_executeMethod = executeMethod;
            m_reportComplete = reportCompleteCallBack;
            m_reportError = errorDel;
            // Without a begin callback, executeMethod skips the start report.
            m_reportBegin = null;
        }

        public ThreadExecution(Dispatcher dispatcher, ExecutionDelegate executeMethod, SensorModel.DelegateBoolArg reportBeginCallBack, SensorModel.DelegateBoolArg reportCompleteCallBack, ReportErrorDelegate errorDel)
        {
            m_dispatcher = dispatcher;
            m_executeMethod = executeMethod;
            m_reportBegin = reportBeginCallBack;
            m_reportComplete = reportCompleteCallBack;
            m_reportError = errorDel;
        }

        /// <summary>
        /// Start job.
        /// </summary>
		public void run()
        {
            // Each call starts a separate thread, so calling run twice can run the method twice at
            // once.
            Thread thread = new Thread(executeMethod);
            // The apartment state must be set before Start; STA allows components that need a
            // single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Execute thread configured method. Report reports errors and progress back to user.
        /// </summary>
		private void executeMethod()
        {
            try
            {
                if(m_reportBegin != null)
                    m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => m_reportBegin(true)));

                m_executeMethod();

                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => m_reportComplete(true)));
            }
            catch (Exception error)
            {
                // A failure reports completion as false, then the error; both are queued at the
                // same priority, so they run in that order. The device name is read when the
                // queued action runs, not when the exception is caught.
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => m_reportComplete(false)));
                m_dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => m_reportError(SensorModel.SensorId.DeviceName + " Failure", error.Message)));
            }
        }
    }
}
