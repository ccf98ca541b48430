using UnityEngine;
using System;
using System.Collections.Generic;

namespace Calrorio.DataConnection.Presenter
{
    /// <summary>
    /// The core process manager.  Automatically finds all <see cref="ProcessModal"/>s and <see cref="ProcessResultModal"/>s
    /// on the child objects of its canvas when Start() is run.
    /// </summary>
    public class PresenterProcess : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; the static getters below return null until then.
        /// </summary>
        public static PresenterProcess Instance { get; private set; }

        public Canvas canvas;
        /// <summary>
        /// The default utilized <see cref="ProcessModal"/> to use when PresenterProcess.Instance is called to display a modal.
        /// </summary>
        public ProcessModal mainProcessModal;
        /// <summary>
        /// The default utilized <see cref="ProcessResultModal"/> to use when the result of a process needs to display a modal.
        /// </summary>
        public ProcessResultModal mainProcessResultModal;

        private List<ProcessModal> processModals = new List<ProcessModal>();

        private List<ProcessResultModal> processResultModals = new List<ProcessResultModal>();

        private void Awake()
        {
            // The first instance to run Awake keeps the singleton; any later copy destroys its own
            // game object.
            if (Instance == null)
            {
                Instance = this;
                return;
            }

            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        private void Start()
        {
            // Without a canvas the modal lists stay empty, so name lookups return null while the
            // main modal fields still work.
            if (canvas == null)
            {
                return;
            }

            // The scan runs once in Start, so modals added under the canvas later are never found
            // by name.
            ProcessModal[] pModals = canvas.GetComponentsInChildren<ProcessModal>();
            if (pModals != null)
            {
                foreach (ProcessModal pModal in pModals)
                {
                    processModals.Add(pModal);
                }
            }

            ProcessResultModal[] pResultModal = canvas.GetComponentsInChildren<ProcessResultModal>();
            if (pResultModal != null)
            {
                foreach (ProcessResultModal pModal in pResultModal)
                {
                    processResultModals.Add(pModal);
                }
            }
        }

        /// <summary>
        /// Gets a named process modal.  If no name is given, gets <see cref="PresenterProcess.mainProcessModal"/>.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ProcessModal GetProcessModalByName(string name)
        {
            ProcessModal p = null;

            if (PresenterProcess.Instance == null)
            {
                return p;
            }

            // A null or empty name falls back to the main modal field, not the scanned lists.
            if(String.IsNullOrEmpty(name))
            {
                return GetMainProcessModal();
            }

            // Matches the game object name exactly; with duplicate names the first one in
            // hierarchy order wins, and no match returns null.
            p = PresenterProcess.Instance.processModals.Find(modal => {
                return modal.name == name;
            });

            return p;
        }

        /// <summary>
        /// Gets <see cref="PresenterProcess.mainProcessModal"/>.
        /// </summary>
        /// <returns></returns>
        public static ProcessModal GetMainProcessModal()
        {
            if (PresenterProcess.Instance == null)
            {
                return null;
            }

            return PresenterProcess.Instance.mainProcessModal;
        }

        /// <summary>
        /// Gets a named process result modal.  If no name is given, gets <see cref="PresenterProcess.mainProcessResultModal"/>.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ProcessResultModal GetProcessResultModalByName(string name)
        {
            ProcessResultModal p = null;

            if (PresenterProcess.Instance == null)
            {
                return p;
            }

            // The result modal lookup follows the same rule as the process modal lookup: empty
            // name means the main modal.
            if (String.IsNullOrEmpty(name))
            {
                return GetMainProcessResultModal();
            }

            p = PresenterProcess.Instance.processResultModals.Find(modal => {
                return modal.name == name;
            });

            return p;
        }

        /// <summary>
        /// Gets <see cref="PresenterProcess.mainProcessResultModal"/>.
        /// </summary>
        /// <returns></returns>
        public static ProcessResultModal GetMainProcessResultModal()
        {
            if (PresenterProcess.Instance == null)
            {
                return null;
            }

            return PresenterProcess.Instance.mainProcessResultModal;
        }
    }
}
