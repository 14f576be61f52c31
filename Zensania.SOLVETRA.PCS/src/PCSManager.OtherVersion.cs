/*
 * Abstract base that stores the controller and view given at construction and exposes them
 * read-only to subclasses. Disposal follows the standard pattern: Dispose() disposes and clears
 * the view, then suppresses finalization, while the finalizer calls Dispose(false), which only
 * marks the instance as disposed. The disposed flag makes any later Dispose call do nothing.
 */
using System;
using System.Windows.Forms;
using Microsoft.ApplicationInsights;
using Zensania.SOLVETRA.PCS.Properties;
using CefSharp.Handler;

namespace Zensania.SOLVETRA.PCS
{
    internal abstract class PCSManager : IDisposable
    {
        #region Properties

        internal PCSController Controller { get { return _mController; } }
        internal PCSUserControl View { get { return _mView; } }                

        #endregion

        #region Variables

        private PCSController _mController;
        private PCSUserControl _mView;

        #endregion

        #region Constructors

        internal PCSManager(PCSController controller, PCSUserControl view)
        {
            _mController = controller;
            _mView = view;
        }

        #endregion

        

        #region IDisposable Support
        private bool disposed = false; // To detect redundant calls

        
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _mView?.Dispose();
                    _mView = null;
                }                

                disposed = true;
            }
        }

        ~PCSManager()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {            
            Dispose(true);            
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
