/*
 * Mobility menu with a RectTransform, initialised once, then updated for a url.
 */
using UnityEngine;

public interface IMobilityMenu
{
    RectTransform RectTr { get; }

    void Init();
    void UpdateMenu(string pUrl);
}
