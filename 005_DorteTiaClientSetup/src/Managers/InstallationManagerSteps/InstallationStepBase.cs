/*
 * Base class for installation steps, exposing bindable state: name, progress (0–100), running,
 * complete, error, broken and a list of errors. Derived steps call Launch first to reset the
 * state, then end through exactly one of two paths: Complete, which reports success or failure, or
 * Break, which reports an aborted step. Overrides are async void, so callers cannot await them;
 * the Completed and Broken events and these properties are the only way to learn the outcome.
 */
using DorteTia.ClientSetup.Helpers;
using DorteTia.ClientSetup.ViewModels.Core;
using System;
using System.Collections.ObjectModel;

namespace DorteTia.ClientSetup.Managers.InstallationManagerSteps
{
    public class InstallationStepBase : VmBase
    {
        #region Variables

        private int _Progress;

        private bool _isRunning;

        private bool _isComplete;

        private bool _isError;

        private string _logMessage;

        #endregion

        #region Événements

        public event EventHandler Completed;

        public event EventHandler Broken;

        #endregion

        #region Proprietés

        public string StepName { get; private set; }

        public int Progress
        {
            get => _Progress;
            set
            {
                // Change notification is raised only when the value actually changes, which avoids
                // redundant UI updates from the repeated Progress += calls.
                if (value == _Progress) return;
                _Progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                if (value == _isRunning) return;
                _isRunning = value;
                RaisePropertyChanged("IsRunning");
            }
        }

        public bool IsComplete
        {
            get => _isComplete;
            set
            {
                if (value == _isComplete) return;
                _isComplete = value;
                RaisePropertyChanged("IsComplete");
            }
        }

        /// <summary>
        /// This is derived, not stored; the IsError setter raises its change notification.
        /// </summary>
        public bool IsSuccess => IsComplete && !IsError;

        /// <summary>
        /// This setter always notifies, even when the value is unchanged, and it also refreshes
        /// IsSuccess.
        /// </summary>
        public bool IsError
        {
            get => _isError;
            set
            {
                _isError = value;
                RaisePropertyChanged("IsError");
                RaisePropertyChanged("IsSuccess");
            }
        }

        /// <summary>
        /// Within this class, only Break sets this, and Launch does not reset it.
        /// </summary>
        public bool IsBroken { get; private set; }

        public string LogMessage
        {
            get => _logMessage;
            set
            {
                _logMessage = value;
                RaisePropertyChanged("LogMessage");
            }
        }

        public ObservableCollection<string> Errors { get; }

        public bool IsGhostStep { get; }

        #endregion

        #region Constructeurs

        public InstallationStepBase(string stepName, bool isGhostStep = false)
        {
            StepName = stepName;
            IsGhostStep = isGhostStep;
            Errors = new ObservableCollection<string>();
        }

        #endregion

        #region Fonctions

        /// <summary>
        /// Overrides call this first so that a relaunched step starts from a clean, running state
        /// at 0.
        /// </summary>
        public virtual void Launch()
        {
            IsRunning = true;
            IsComplete = false;
            IsError = false;
            Progress = 0;

            Logger.Log(StepName, Logger.Level.Message);
        }

        /// <summary>
        /// IsError is set after IsComplete, so the IsSuccess notification it raises reflects both
        /// final values.
        /// </summary>
        public void Complete(bool isSuccess)
        {
            IsRunning = false;
            IsComplete = true;
            IsError = !isSuccess;
            // Completed handlers run before Progress is set to 100, so they still see the last
            // partial value.
            Completed?.Invoke(this, EventArgs.Empty);
            Progress = 100;
        }

        /// <summary>
        /// Unlike Complete, this leaves IsComplete false and resets Progress to 0 after Broken
        /// handlers have run.
        /// </summary>
        public void Break()
        {
            IsRunning = false;
            IsError = true;
            IsBroken = true;
            Broken?.Invoke(this, EventArgs.Empty);
            Progress = 0;
        }

        /// <summary>
        /// Only the Errors list is cleared here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Errors?.Clear();
        }

        #endregion
    }
}
