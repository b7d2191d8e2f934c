// Replacement for the publisher SDK's modality: popups loaded from their prefab path, created at once on top of
// the open ones (Awake and OnEnable done when Add returns), handed their data, and closed by AppModalView.Close.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    /// <summary>Whether a popup darkens what is under it.</summary>
    public enum IModalMaskType
    {
        Masked,
        NonMasked
    }

    /// <summary>What to open: the popup prefab's resource path and its mask.</summary>
    public interface IModalHandle
    {
        string Path { get; }
        IModalMaskType MaskType { get; }
    }

    /// <summary>A popup view that takes data from the one who opens it.</summary>
    public interface IModalDataReceiver<T>
    {
        void SetData(T data);
    }

    public interface IModalityManager
    {
        bool IsModalPresent { get; }

        /// <summary>Opens the popup on top of the open ones; the two flags are kept for the callers, every popup opens at once.</summary>
        void Add(IModalHandle handle, bool show = true, bool overlay = false);

        /// <summary>Opens the popup and hands its IModalDataReceiver&lt;T&gt; views the data.</summary>
        void Add<T>(IModalHandle handle, T data, bool show, bool overlay);

        void CloseAllModals();
    }

    public class ModalityManager : IModalityManager
    {
        private static readonly List<AppModalView> open = new List<AppModalView>();
        private GameObject root;

        /// <summary>The open popups, bottom to top (each one's Handle.Path names its prefab).</summary>
        public static IReadOnlyList<AppModalView> OpenModals
        {
            get
            {
                open.RemoveAll(view => view == null);
                return open.AsReadOnly();
            }
        }

        public bool IsModalPresent
        {
            get { return OpenModals.Count > 0; }
        }

        public void Add(IModalHandle handle, bool show = true, bool overlay = false)
        {
            Open(handle);
        }

        public void Add<T>(IModalHandle handle, T data, bool show, bool overlay)
        {
            AppModalView view = Open(handle);
            foreach (IModalDataReceiver<T> receiver in view.GetComponents<IModalDataReceiver<T>>())
            {
                receiver.SetData(data);
            }
        }

        public void CloseAllModals()
        {
            for (int i = OpenModals.Count - 1; i >= 0; i--)
            {
                Close(open[i]);
            }
        }

        internal void Close(AppModalView view)
        {
            if (!open.Remove(view))
            {
                return;
            }
            Object.Destroy(view.gameObject);
            Debug.Log("Popup closed: " + view.Handle.Path);
        }

        private AppModalView Open(IModalHandle handle)
        {
            GameObject prefab = Resources.Load<GameObject>(handle.Path);
            if (prefab.GetComponent<MonoBehaviour>() == null)
            {
                Debug.LogError("Popup prefab " + handle.Path + " has no view");
            }
            GameObject popup = Object.Instantiate(prefab, Root);
            popup.transform.SetAsLastSibling();
            if (!popup.activeSelf)
            {
                popup.SetActive(true);
            }
            AppModalView view = popup.GetComponent<AppModalView>();
            if (view == null)
            {
                view = popup.AddComponent<AppModalView>();
            }
            view.Handle = handle;
            view.Manager = this;
            open.Add(view);
            Debug.Log("Popup opened: " + handle.Path);
            return view;
        }

        /// <summary>The scene object the popups are created under; made again after a scene load.</summary>
        private Transform Root
        {
            get
            {
                if (root == null)
                {
                    root = new GameObject("Popups");
                    root.AddComponent<RectTransform>();
                }
                return root.transform;
            }
        }
    }

    /// <summary>The popup's own view on its root object: Close destroys the popup and takes it off the stack.</summary>
    public class AppModalView : MonoBehaviour
    {
        public IModalHandle Handle { get; internal set; }

        internal ModalityManager Manager { get; set; }

        public void Close()
        {
            if (Manager == null)
            {
                Destroy(gameObject);
                return;
            }
            Manager.Close(this);
        }
    }
}

// The game opens popups with handles from the global namespace.
public class AppModalHandle : TabTale.IModalHandle
{
    public AppModalHandle(string path) : this(path, TabTale.IModalMaskType.Masked)
    {
    }

    public AppModalHandle(string path, TabTale.IModalMaskType maskType)
    {
        Path = path;
        MaskType = maskType;
    }

    public string Path { get; private set; }
    public TabTale.IModalMaskType MaskType { get; private set; }
}
