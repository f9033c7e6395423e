/*
 * Shows a modal progress dialog over an owner window while an action runs, then closes it. Run
 * subscribes to the dialog's Loaded event and calls ShowDialog, which blocks. Once the window has
 * loaded, the action runs on the thread pool and Complete then sets DialogResult, which ends
 * ShowDialog. Progress events from an IProgress worker are turned into a percentage for the
 * dialog. The Dispatcher constructor works differently: it never shows the dialog, but queues the
 * action on the given dispatcher and closes the dialog when that dispatcher goes idle. Dispose
 * releases both the dialog and the busy cursor.
 */
namespace WPF
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Qualeria.Utilities.Interfaces;

    public class BackgroundWorkerDialog : IDisposable
    {
        private readonly ZenvoriaAnimProgressDialog _dialog;
        private BusyCursor _busyCursor;
        private bool _finished;

        public BackgroundWorkerDialog(Window owner, string text)
        {
            _dialog = new ZenvoriaAnimProgressDialog(text, ProgressMode.StaticText)
                          {
                              Owner = owner,
                              Topmost = true
                          };
        }

        /// <summary>
        /// With autoRun set, the constructor does not return until the action has finished, because
        /// Run blocks in ShowDialog.
        /// </summary>
        public BackgroundWorkerDialog(Window owner, [SuppressMessage("ReSharper", "SuppressMessage")] Action backgroundTask, string text, bool autoRun = false)
            : this(owner, text)
        {
            BackgroundTask = backgroundTask;
            if (autoRun)
            {
                Run();
            }
        }

        public BackgroundWorkerDialog(Window owner, Action backgroundTask, string text, Dispatcher dispatcherUsed)
            : this(owner, text)
        {
            _busyCursor = new BusyCursor();
            // DispatcherInactive fires once the dispatcher queue is empty, so it is raised after
            // the queued action has run; _finished then stops UnHide from reopening the window.
            EventHandler onInactive = null;
            onInactive = (a, b) =>
                {
                    dispatcherUsed.Hooks.DispatcherInactive -= onInactive;
                    _dialog.Close();
                    _finished = true;
                };
            dispatcherUsed.Hooks.DispatcherInactive += onInactive;
            dispatcherUsed.BeginInvoke(backgroundTask);
        }

        public BackgroundWorkerDialog(Window owner, IProgress worker, bool autoRun)
            : this(owner, string.Empty)
        {
            worker.Progress += worker_Progress;
            BackgroundTask = worker.WorkerMethod;
            if (autoRun)
            {
                Run();
            }
        }

        public Action BackgroundTask { get; private set; }

        public int Progress { get; private set; }

        [SuppressMessage("ReSharper", "SuppressMessage")]
        public void Run()
        {
            _busyCursor = new BusyCursor();
            _dialog.Loaded += DialogOnLoaded;
            _dialog.ShowDialog();
        }

        private void worker_Progress(ProgressEventArgs e)
        {
            // When TotalSteps is zero or less no percentage can be computed, so the event is
            // ignored and Progress keeps its last value.
            if (e.TotalSteps > 0)
            {
                // Multiplying as a double before the cast truncates the result. For example, step
                // 3 of 8 gives 300 / 8 = 37.5, so the percentage is 37.
                Progress = (int)((e.CurrentStep * 100d) / e.TotalSteps);
                _dialog.UpdatePercentage(Progress);
            }
        }

        /// <summary>
        /// Because the await resumes on the UI thread, Complete also runs there. If the action
        /// throws, the await rethrows here and Complete is never reached.
        /// </summary>
        private async void DialogOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (BackgroundTask != null)
            {
                await Task.Run(BackgroundTask);
            }

            Complete();
        }

        private void Complete()
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, which lets Run
            // return.
            _dialog.DialogResult = true;
            _finished = true;
        }

        public void Hide()
        {
            if (_dialog != null)
            {
                _dialog.Hide();
            }
        }

        public void UnHide()
        {
            // A finished dialog is never shown again.
            if (_dialog != null && !_finished)
            {
                _dialog.Show();
            }
        }

        public void Dispose()
        {
            if (_dialog != null)
            {
                _dialog.Dispose();
            }

            if (_busyCursor != null)
            {
                _busyCursor.Dispose();
            }
        }
    }
}
