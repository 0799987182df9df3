/*
 * Base Windows Forms form whose public helpers wrap a call in a GenericArg and run its private
 * handler on the form's UI thread, so they can be called from worker threads. Run_TaskOnSTAThread
 * uses Invoke when InvokeRequired, then runs any callbackMethod on the calling thread and disposes
 * the argument. Run_ThreadedTask instead runs the action and its callback on a new thread.
 * Exceptions on either path are written with AppState.Debug_WriteLine rather than rethrown.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace SELVILOR.Printer
{
    public class WFForm : Form
    {
        #region Form Management

        protected void WhitelabelSetup()
        {
            Icon = WhitelabelHelper.Logo;
        }

        /// <summary>
        /// Invoke is synchronous, so the form is closed before this returns. DialogResult is set
        /// before Close so that a ShowDialog caller receives it.
        /// </summary>
        public void Form_Close(DialogResult result)
        {
            var arg = new GenericArg(Form_Close_Priv,result);
            if (InvokeRequired)
                Invoke(arg.actionMethod, arg);
            else
                Form_Close_Priv(arg);
        }
        private void Form_Close_Priv(GenericArg arg)
        {
            DialogResult = (DialogResult)arg.argument;
            Close();

            try { arg.Dispose(); }
            catch { }
        }

        public void Set_Cursor(Cursor cursor)
        {
            var arg = new GenericArg(Set_Cursor_Priv, cursor);
            Run_TaskOnSTAThread(arg);
        }
        private void Set_Cursor_Priv(GenericArg arg)
        {
            Cursor = (Cursor)arg.argument;
            try { arg.Dispose(); }
            catch { }
        }

        public void Set_StatusBar(string status)
        {
            var arg = new GenericArg(Set_StatusBar_Priv, status);
            Run_TaskOnSTAThread(arg);
        }
        /// <summary>
        /// Derived forms must override this. The exception thrown here is caught by
        /// Run_TaskOnSTAThread, so Set_StatusBar only logs it otherwise.
        /// </summary>
        protected virtual void Set_StatusBar_Priv(GenericArg status)
        {
            throw new NotImplementedException("Ya gotta override this.");
        }

        public void Show_MessageBox(MessageBoxDesc msg)
        {
            var arg = new GenericArg(Show_MessageBox_Priv, msg);
            Run_TaskOnSTAThread(arg);
        }
        /// <summary>
        /// Shows the box owned by this form and, if that throws, tries once more without an owner;
        /// the user's choice is stored in arg.result. The finally block runs the callback even when
        /// both attempts fail, and an argument that is not a MessageBoxDesc is only disposed.
        /// </summary>
        private void Show_MessageBox_Priv(GenericArg arg)
        {
            if (arg.argument is MessageBoxDesc)
            {
                try
                {
                    try
                    {
                        var msg = (MessageBoxDesc)arg.argument;
                        arg.result = MessageBox.Show(this, msg.text, msg.caption, msg.buttons, msg.icon, msg.defaultButton, msg.options);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            var msg = (MessageBoxDesc)arg.argument;
                            arg.result = MessageBox.Show(msg.text, msg.caption, msg.buttons, msg.icon, msg.defaultButton, msg.options);
                        }
                        catch { }
                    }
                }
                finally
                {
                    if (arg.callbackMethod != null)
                        arg.callbackMethod.Invoke(arg);
                }
            }

            try { arg.Dispose(); }
            catch { }
        }

        /// <summary>
        /// The thread is started without being joined, so this returns at once. The action and its
        /// callback run on the new thread rather than the UI thread.
        /// </summary>
        public void Run_ThreadedTask(GenericArg arg)
        {
            var start = new ParameterizedThreadStart(Run_ThreadedTask_Priv);
            var thread = new Thread(start);
            thread.Start(arg);
        }
        private void Run_ThreadedTask_Priv(object state)
        {
            var arg = (GenericArg)state;
            try
            {
                arg.actionMethod.Invoke(arg);
                if (arg.callbackMethod != null)
                    arg.callbackMethod.Invoke(arg);

                try { arg.Dispose(); }
                catch { }
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine(string.Format("Exception in Run_TaskOnSTAThread({0}) : {1}", arg.actionMethod, ex.Message));
            }
        }

        public void Run_TaskOnSTAThread(GenericArg arg)
        {
            try
            {
                if (InvokeRequired)
                    Invoke(arg.actionMethod, arg);
                else
                    arg.actionMethod.Invoke(arg);

                if (arg.callbackMethod != null)
                    arg.callbackMethod.Invoke(arg);

                try { arg.Dispose(); }
                catch { }
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine(string.Format("Exception in Run_TaskOnSTAThread({0}) : {1}", arg.actionMethod, ex.Message));
            }
        }

        #endregion

    }
}
