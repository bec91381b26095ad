/*
 * Turns screens (Panels, found in the scene by id, inactive ones included) on and off, and keeps
 * the path of screens left through SwitchToScreen / EnableOnlyScreen(s) so NavigateBack and
 * ReturnToScreen can go back along it. The path never holds the current screen or a screen twice,
 * so going back and forth between two screens does not grow it. A page of the ScreenScroller that
 * these calls go to is also scrolled into view.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelManager
{
    static PanelManager instance;

    public static PanelManager Instance
    {
        get
        {
            if (instance == null) instance = new PanelManager();
            return instance;
        }
    }

    readonly Dictionary<PanelID, List<Panel>> panels = new Dictionary<PanelID, List<Panel>>();
    readonly List<PanelID> path = new List<PanelID>();
    PanelID? current;

    /// <summary>
    /// Panels with this id; the scene is searched again when none are known or one was destroyed.
    /// </summary>
    List<Panel> GetPanels(PanelID id)
    {
        List<Panel> list;
        if (!panels.TryGetValue(id, out list) || list.Count == 0 || list.Exists(p => p == null))
        {
            FindPanels();
            if (!panels.TryGetValue(id, out list))
            {
                list = new List<Panel>();
                panels[id] = list;
            }
        }
        return list;
    }

    void FindPanels()
    {
        panels.Clear();
        Panel[] found = Object.FindObjectsOfType<Panel>(true);
        for (int i = 0; i < found.Length; i++)
        {
            List<Panel> list;
            if (!panels.TryGetValue(found[i].id, out list))
            {
                list = new List<Panel>();
                panels[found[i].id] = list;
            }
            list.Add(found[i]);
        }
    }

    void SetScreenActive(PanelID id, bool active)
    {
        List<Panel> list = GetPanels(id);
        if (list.Count == 0) Debug.LogWarning("No Panel found for screen " + id);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Makes "to" the current screen and remembers "from" as the one to go back to.
    /// </summary>
    void MoveTo(PanelID from, PanelID to)
    {
        Truncate(to);
        if (from != to)
        {
            Truncate(from);
            path.Add(from);
        }
        current = to;
    }

    /// <summary>
    /// Drops id and every screen after it from the path; false when id is not on it.
    /// </summary>
    bool Truncate(PanelID id)
    {
        int index = path.LastIndexOf(id);
        if (index < 0) return false;
        path.RemoveRange(index, path.Count - index);
        return true;
    }

    public void EnableScreen(PanelID id)
    {
        SetScreenActive(id, true);
    }

    /// <summary>
    /// Turns a screen on and, when it is one of the scroller's pages, makes it the current page.
    /// </summary>
    void ShowScreen(PanelID id)
    {
        EnableScreen(id);
        ScreenScroller scroller = ScreenScroller.Instance;
        if (scroller != null && scroller.scrollPanelList.Exists(p => p.id == id)) scroller.SetCurrentPanel(id);
    }

    public void DisableScreen(PanelID id)
    {
        SetScreenActive(id, false);
    }

    public bool IsScreenEnabled(PanelID id)
    {
        List<Panel> list = GetPanels(id);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].gameObject.activeSelf) return true;
        }
        return false;
    }

    public void SwitchToScreen(PanelID from, PanelID to)
    {
        DisableScreen(from);
        ShowScreen(to);
        MoveTo(from, to);
    }

    public void EnableOnlyScreen(PanelID id)
    {
        EnableOnlyScreens(id);
    }

    /// <summary>
    /// Turns off every other screen and turns these on; the first becomes the current screen. The
    /// Popups screen is left as it is: only PopupWindowUI shows and hides it.
    /// </summary>
    public void EnableOnlyScreens(params PanelID[] ids)
    {
        if (ids == null || ids.Length == 0) return;

        FindPanels();
        foreach (KeyValuePair<PanelID, List<Panel>> pair in panels)
        {
            if (pair.Key != PanelID.Popups && System.Array.IndexOf(ids, pair.Key) < 0)
            {
                for (int i = 0; i < pair.Value.Count; i++) pair.Value[i].gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < ids.Length; i++)
        {
            EnableScreen(ids[i]);
        }

        if (current.HasValue) MoveTo(current.Value, ids[0]);
        else current = ids[0];
    }

    /// <summary>
    /// Leaves the current screen for the last one on the path and returns it; with an empty path
    /// nothing changes and default(PanelID) is returned.
    /// </summary>
    public PanelID NavigateBack()
    {
        if (path.Count == 0) return default(PanelID);

        PanelID previous = path[path.Count - 1];
        path.RemoveAt(path.Count - 1);

        if (current.HasValue) DisableScreen(current.Value);
        ShowScreen(previous);
        current = previous;
        return previous;
    }

    /// <summary>
    /// Leaves the current screen for id, dropping the path from id on (all of it if id is not on
    /// it).
    /// </summary>
    public void ReturnToScreen(PanelID id)
    {
        if (current.HasValue && current.Value != id) DisableScreen(current.Value);
        ShowScreen(id);
        if (!Truncate(id)) path.Clear();
        current = id;
    }
}
