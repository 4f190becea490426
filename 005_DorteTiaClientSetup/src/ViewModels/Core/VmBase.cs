using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DorteTia.ClientSetup.ViewModels.Core
{
    /// <summary>
    /// Classe représentant un ViewModel
    /// </summary>
    public abstract class VmBase : INotifyPropertyChanged, IDisposable
    {
        #region Events

        /// <summary>
        /// Evènement levé lorsque qu'une propriété est modifié
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Shared busy flag; overlapping async work in a subclass can clear it while other work
        /// still runs.
        /// </summary>
        private bool _isBusy = false;
        /// <summary>
        /// Indique si le ViewModel est occupée ou non
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDisposed { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Lève l'évènement <see cref="PropertyChanged"/> avec la propriété ciblée par <see cref="CallerMemberNameAttribute"/>
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propName = "") => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));

        /// <summary>
        /// Nettoyer la ressource
        /// </summary>
        /// <param name="disposing">Ressource à nettoyer</param>
        protected abstract void Dispose(bool disposing);

        #endregion
    
        #region Implement IDisposable
        /// <summary>
        /// Dispose la ressource courante
        /// </summary>
        public void Dispose()        
        {
            // Subclasses release their references here; IsDisposed is set only after that
            // succeeds.
            Dispose(true);
            GC.SuppressFinalize(this);
            IsDisposed = true;
        }

        /// <summary>
        /// Destructeur de la classe
        /// </summary>
        ~VmBase()
        {
            // The finalizer passes false so subclasses can skip managed cleanup.
            Dispose(false);
        }
        #endregion
    }
}
