/*
 * Base for content shown inside a modal menu template. The template passes itself in through
 * SetModalMenu, and Unload, also reachable through the interface, drops that link.
 */
using UnityEngine;

namespace Velrolia.CodyCross.Controller.Modal
{
    public abstract class ModalMenuContentController : MonoBehaviour, IModalContentController
    {
        protected ModalMenuTemplateController ModalMenu;

        internal virtual void Unload()
        {
            ModalMenu = null;
        }

        void IModalContentController.Unload() { Unload(); }

        internal void SetModalMenu(ModalMenuTemplateController modalMenuTemplateController)
        {
            ModalMenu = modalMenuTemplateController;
        }
    }
}
