/*
 * Shows one popup at a time and queues the rest. A popup is a container layout (by id) with
 * optional title, image, message and confirm label filled in, and callbacks for confirm and
 * cancel. Closing the current popup runs its callback and shows the next queued one. Subclasses
 * decide how containers and the popup screen are shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class PopupMessageBase : MonoBehaviour
{
    public class PopupInfo
    {
        public string title;
        public Sprite image;
        public string message;
        public string confirmText;
        public PopupWindowContainer.PopupIDs id;
        public Action onConfirm;
        public Action onCancel;
        /// <summary>
        /// True for popups opened by id alone: the container is shown as laid out.
        /// </summary>
        public bool layoutOnly;

        public PopupInfo(string title, Sprite image, string message, string confirmText = null,
            PopupWindowContainer.PopupIDs id = PopupWindowContainer.PopupIDs.Default, Action onConfirm = null, Action onCancel = null)
        {
            this.title = title;
            this.image = image;
            this.message = message;
            this.confirmText = confirmText;
            this.id = id;
            this.onConfirm = onConfirm;
            this.onCancel = onCancel;
        }
    }

    readonly List<PopupInfo> queue = new List<PopupInfo>();
    PopupInfo current;
    Action pendingConfirm;

    protected abstract PopupWindowContainer ShowContainer(PopupWindowContainer.PopupIDs _popupId);
    protected abstract void Show();
    protected abstract void Hide();
    protected abstract bool IsShowing();

    public void PopupOrQueue(PopupWindowContainer.PopupIDs _popupId)
    {
        PopupInfo info = new PopupInfo(null, null, null, null, _popupId);
        info.layoutOnly = true;
        PopupOrQueue(info);
    }

    public void PopupOrQueue(PopupInfo _info)
    {
        if (pendingConfirm != null)
        {
            _info.onConfirm = pendingConfirm;
            pendingConfirm = null;
        }

        if (current != null)
        {
            queue.Add(_info);
            // The popup screen was closed from elsewhere while a popup was up: bring it back.
            if (!IsShowing()) Show();
        }
        else
        {
            Display(_info);
        }
    }

    /// <summary>
    /// Sets the confirm callback of the popup asked for last (the newest queued one, else the one
    /// showing); with none, the next popup asked for gets it.
    /// </summary>
    public void SetConfirmCallback(Action _callback)
    {
        PopupInfo target = queue.Count > 0 ? queue[queue.Count - 1] : current;
        if (target != null) target.onConfirm = _callback;
        else pendingConfirm = _callback;
    }

    public void PopupConfirmed()
    {
        Close(true);
    }

    public void PopupCancelled()
    {
        Close(false);
    }

    /// <summary>
    /// Closes the popup with this id if it is showing and drops queued ones, running no callbacks.
    /// </summary>
    public void Dismiss(PopupWindowContainer.PopupIDs _popupId)
    {
        queue.RemoveAll(p => p.id == _popupId);
        if (current != null && current.id == _popupId)
        {
            current = null;
            Hide();
            ShowNext();
        }
    }

    void Close(bool _confirmed)
    {
        PopupInfo closed = current;
        current = null;
        Hide();

        if (closed != null)
        {
            Action callback = _confirmed ? closed.onConfirm : closed.onCancel;
            if (callback != null) callback();
        }

        ShowNext();
    }

    void ShowNext()
    {
        if (current != null || queue.Count == 0) return;

        PopupInfo next = queue[0];
        queue.RemoveAt(0);
        Display(next);
    }

    void Display(PopupInfo _info)
    {
        current = _info;
        PopupWindowContainer container = ShowContainer(_info.id);
        if (container != null && !_info.layoutOnly) Fill(container, _info);
        Show();
    }

    /// <summary>
    /// Writes the given texts (localised when a translation exists) and image into the container;
    /// empty ones leave the layout's own. The cancel button shows only when there is a cancel
    /// callback.
    /// </summary>
    void Fill(PopupWindowContainer _container, PopupInfo _info)
    {
        SetText(_container.titleText, _info.title);
        SetText(_container.messageText, _info.message);
        SetText(_container.confirmButtonText, _info.confirmText);

        if (_container.largeImage != null && _info.image != null)
        {
            _container.largeImage.sprite = _info.image;
            _container.largeImage.gameObject.SetActive(true);
        }

        if (_container.cancelButton != null)
        {
            _container.cancelButton.SetActive(_info.onCancel != null);
        }
    }

    static void SetText(UnityEngine.UI.Text _text, string _value)
    {
        if (_text == null || string.IsNullOrEmpty(_value)) return;

        _text.text = LocManager.Instance != null ? LocManager.Instance.Get(LocManager.Categories.Menu, _value) : _value;
    }
}
