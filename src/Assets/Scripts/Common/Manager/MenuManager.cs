/*
 * Base Unity component for menu navigation by URL: subclasses provide Setup, UpdateLanguage and
 * NavigateTo(string), and this class turns a screen tap into a navigation. OnTouchClick casts a
 * ray through the tap into the scene and picks one hit map object by type and screen distance. If
 * that fails, it calls ZoneSelection, which navigates to the zone found under the terrain point.
 * Update runs CheckTimeOut every frame, which sends the app back to "/" and activates the dynamic
 * screen module after a period without touches. CreateMenu, CreateFirstMenu and IsPopupMenu
 * instantiate or inspect the menu templates named by a node's behaviour.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public abstract class MenuManager : MonoBehaviour
{
	/// <summary>
	/// Screen-space rectangle: OnTouchClick checks whether the tap position lies inside it and
	/// passes that result to Utils.IsPointerOverUIObject before deciding the tap belongs to the UI.
	/// </summary>
	public Rect UIMaskZone = new Rect(0, 0, 0, 0);

	public Transform Trash{ get; protected set; }

	/// <summary>
	/// Starts at float.MaxValue, so Time.time minus it stays negative and no timeout can fire until
	/// the first touch or mouse press is seen.
	/// </summary>
	protected float mLastInteractionTime = float.MaxValue;
	
	public string CurrentUrl { get; protected set; }

	#region Start / Update

	/// <summary>
	/// Trash stays null until Unity calls Start, so code that reads it earlier gets null.
	/// </summary>
	private void Start()
	{
		GameObject t_trash = new GameObject("Trash");
		Trash = t_trash.transform;
	}

	#endregion

	#region Setup 
	public abstract void Setup();
	#endregion

	public abstract void UpdateLanguage();

	#region Navigate
	public abstract void NavigateTo(string url);

	/// <summary>
	/// This overload only forwards the node's Url to the abstract string overload.
	/// </summary>
	public virtual void NavigateTo(DataNode pNode)
	{
		NavigateTo(pNode.Url);
	}
	#endregion

	#region UI events
	public virtual void OnTouchClick(Vector2 pPosition)
	{
		// Check UI click
		if (Utils.IsPointerOverUIObject(UIMaskZone.Contains(pPosition)))
			return;

		#region Pritetro Engine
		Vector2 t_screenPointLocation2D = pPosition;
		Ray t_screenPointRay = BaseApplication.GetInstance().CameraMgr.ScreenPointToRay(t_screenPointLocation2D);
		// The ray origin is pulled 10 units back along its direction before RaycastAll so that
		// colliders just behind the screen point are also hit; it is moved forward again right
		// after, so the later terrain raycasts start from the original point.
		t_screenPointRay.origin -= t_screenPointRay.direction * 10f;
		RaycastHit[] t_results = Physics.RaycastAll(t_screenPointRay);
		List<MapObject> t_mapObjList = new List<MapObject>();
		t_screenPointRay.origin += t_screenPointRay.direction * 10f;
		var clicked = false;
		for ( var i = 0; i < t_results.Length; i++ )
		{
			PritetroSelectable t_pritetroSelectable = t_results[i].collider.gameObject.GetComponentInChildren<PritetroSelectable>();
			if ( t_pritetroSelectable != null )
			{
				// A ClusterClick on the selectable ends the whole tap handling at once, even if
				// other hits were collected.
				if ( t_pritetroSelectable.GetComponent<ClusterClick>() != null)
				{
					t_pritetroSelectable.GetComponent<ClusterClick>().OnSelection();
					return; 
				}
				// Add element to list for choice
				t_mapObjList.Add( t_pritetroSelectable.mapObj );
			}
		}
		if (!clicked)
		{
			if (t_mapObjList.Count > 0)
			{
				// Defaults to the first hit, which is what gets navigated to when no clickable
				// Point wins and neither distance test below runs.
				MapObject t_nearestObj = t_mapObjList[0];

				// get ray terrain intersect to get closest point
				List<Track> t_TrackList = new List<Track>();
				List<DirectionLine> t_DirectionLineList = new List<DirectionLine>();
				bool t_IsFirstFind = true;

				foreach (MapObject t_mapObj in t_mapObjList)
				{
					// The first clickable Point in hit order wins outright; setting t_IsFirstFind
					// to false skips both distance tests.
					if (t_mapObj is Point && t_mapObj.gameObject != null && t_mapObj.gameObject.GetComponentInChildren<PritetroSelectable>().isClickable)
					{
						// override
						t_nearestObj = t_mapObj;
						t_IsFirstFind = false;
						break;
					}
					else if ( t_mapObj is Track )
					{
						var t_TrackCurr = t_mapObj as Track;

						if( t_TrackCurr != null 
						   && t_TrackCurr.Data != null 
						   && t_TrackCurr.Data.FunctionNode["selectable"] != null 
						   && t_TrackCurr.Data.FunctionNode["selectable"].AsBool == false 
						) {
							continue;
						}

						t_TrackList.Add((Track)t_mapObj);
					}
					if( t_mapObj is DirectionLine )
					{
						var t_LineCurr = t_mapObj as DirectionLine;

						if( t_LineCurr != null 
						   && t_LineCurr.Data != null 
						   && t_LineCurr.Data.FunctionNode["selectable"] != null 
						   && t_LineCurr.Data.FunctionNode["selectable"].AsBool == false 
						) {
							continue;
						}

						t_DirectionLineList.Add((DirectionLine)t_mapObj);
					}
				}
				// Picks the track whose points pass nearest the terrain point under the tap. Both
				// points are then projected to screen with z dropped; if they are more than 40
				// pixels apart, as with (100,100) and (130,140) which give 50, the tap is treated
				// as a zone selection instead.
				if (t_IsFirstFind && t_TrackList.Count > 0)
				{
					Vector3 t_TerrainPoint;
					BaseApplication.GetInstance().WorldMng.RaycastOnTerrain( t_screenPointRay, out t_TerrainPoint );
					float t_minimalDist = float.MaxValue;
					float t_minimalDistToTrack;
					Vector3 nearestPoint=Vector3.zero;
					for (int i = 0; i < t_TrackList.Count; i++)
					{
						Vector3 t_TrackPoint = Mathfx.GetNearestPoint(t_TerrainPoint, t_TrackList[i].Points, out t_minimalDistToTrack);
						if (t_minimalDistToTrack < t_minimalDist)
						{
							t_nearestObj = t_TrackList[i];
							t_minimalDist = t_minimalDistToTrack;
							nearestPoint = t_TrackPoint;
						}
					}

					var t_camMgr = BaseApplication.GetInstance().CameraMgr;
					var t_screenPointTerrainPoint = t_camMgr.WorldToScreenPoint(t_TerrainPoint);
					var t_screenPointNearestPoint = t_camMgr.WorldToScreenPoint(nearestPoint);

					t_screenPointTerrainPoint.z = 0;
					t_screenPointNearestPoint.z = 0;

					if (Vector3.Distance(
					         t_screenPointTerrainPoint, 
					         t_screenPointNearestPoint
					    ) > 40) {
						ZoneSelection(t_screenPointRay);
						return;
					}
				}

				// Same test for direction lines, run after the track block, so a direction line
				// can replace a track chosen above. Lines tied at exactly the same distance are
				// only logged; because replacement needs a strictly smaller distance, the first of
				// them found stays selected.
				if (t_IsFirstFind && t_DirectionLineList.Count > 0)
				{
					Vector3 t_TerrainPoint;
					BaseApplication.GetInstance().WorldMng.RaycastOnTerrain( t_screenPointRay, out t_TerrainPoint );
					float t_minimalDist = float.MaxValue;
					float t_minimalDistToTrack;
					List<DirectionLine> t_sameDistanceLine = new List<DirectionLine>();
					Vector3 nearestPoint = Vector3.zero;
					for (int i = 0; i < t_DirectionLineList.Count; i++)
					{
						Vector3 t_TrackPoint = Mathfx.GetNearestPoint(t_TerrainPoint, t_DirectionLineList[i].Points, out t_minimalDistToTrack);
						if (t_minimalDistToTrack < t_minimalDist)
						{
							t_nearestObj = t_DirectionLineList[i];
							t_minimalDist = t_minimalDistToTrack;
							nearestPoint = t_TrackPoint;
							t_sameDistanceLine.Clear();
							t_sameDistanceLine.Add(t_DirectionLineList[i]);
						}
						else if (t_minimalDistToTrack == t_minimalDist)
						{
							t_sameDistanceLine.Add(t_DirectionLineList[i]);
						}
					}

					if (t_sameDistanceLine.Count > 1)
					{
						Debug.LogWarning("Manage line selection");
						for (int i = 0; i < t_sameDistanceLine.Count; i++)
						{
							Debug.Log(t_sameDistanceLine[i].Data.ContentNode["lineNumber"].Value + " - " 
									+ t_sameDistanceLine[i].Data.ContentNode["lineName"].Value);
						}
					}

					var t_camMgr = BaseApplication.GetInstance().CameraMgr;
					var t_screenPointTerrainPoint = t_camMgr.WorldToScreenPoint(t_TerrainPoint);
					var t_screenPointNearestPoint = t_camMgr.WorldToScreenPoint(nearestPoint);

					t_screenPointTerrainPoint.z = 0;
					t_screenPointNearestPoint.z = 0;

					if (Vector3.Distance(
						t_screenPointTerrainPoint, 
						t_screenPointNearestPoint
					    ) > 40) {
						ZoneSelection(t_screenPointRay);
						return;
					}
				}

				// Can't find node to navigate TO
				if(
					t_nearestObj != null 
					&& t_nearestObj.Data != null 
				   	&& t_nearestObj.Data.FunctionNode["selectable"] != null
				   	&& t_nearestObj.Data.FunctionNode["selectable"].AsBool == false
				   ) {
					// Objects whose data marks selectable as false are never navigated to, even
					// when chosen above.
					return;
				}
				
				if (t_nearestObj != null && t_nearestObj.Data != null)
				{
					string t_url = t_nearestObj.Data.Url;
					// Navigation goes through the application's registered MenuMgr rather than
					// calling this instance directly.
					BaseApplication.GetInstance().MenuMgr.NavigateTo(t_url);
				}
			}
			else
			{
				// No selectable hit at all, so the tap falls through to zone selection.
				ZoneSelection(t_screenPointRay);
			}
		}
		#endregion
	}

	/// <summary>
	/// Acts only when the ray hits terrain and returns a zone name object, and when a ZoneModule is
	/// registered. It asks the module for zones horizontally nearest the hit point, passing that
	/// object's name, and navigates to the first one; an empty result does nothing.
	/// </summary>
	protected virtual void ZoneSelection(Ray pRay)
	{
		Vector3 t_TerrainPoint;
		GameObject t_ZoneNameGO;
		if (BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(pRay, out t_TerrainPoint, out t_ZoneNameGO))
		{
			ZoneModule zoneModule;
			if (BaseApplication.GetModule<ZoneModule>(out zoneModule) && t_ZoneNameGO != null)
			{
				var l_zones = zoneModule.GetHorizontallyNearestZoneFromWorldPoint(t_TerrainPoint, t_ZoneNameGO.name, 0f, false);
				if (l_zones.Length != 0)
					BaseApplication.GetInstance().MenuMgr.NavigateTo(l_zones[0].Url);
			}
		}
	}
	#endregion

	protected virtual void CheckTimeOut()
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			mLastInteractionTime = Time.time;
		}

		// Once the idle time exceeds ConfigurationManager.Timeout, this branch runs on every frame
		// until the next input. The URL check stops it from navigating to "/" again each frame,
		// but Activate is called every time.
		if ((Time.time - mLastInteractionTime > ConfigurationManager.Timeout))
		{
			if (CurrentUrl != "/")
				NavigateTo("/");

			DynamicScreenModule screenModule;
			if (BaseApplication.GetModule<DynamicScreenModule>(out screenModule))
			{
				screenModule.Activate();
			}
		}
	}

	protected virtual void Update()
	{
		CheckTimeOut();
	}

	#region Menu creation
	
	/// <summary>
	/// Creates the menu.
	/// </summary>
	/// <returns>The menu.</returns>
	/// <param name="lNode">L node.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="overrideTemplate">Template name. Useful for dynamic screen</param>
	public IMenu<InfosEnum, InfosEnum> CreateMenu(DataNode lNode, Transform parent, string overrideTemplate = "")
	{
		GameObject obj;
		string t_TemplateName = "";
		if (lNode != null)
			t_TemplateName = lNode.Behaviour.MainTemplate;

		//******************************************
		// PagedListMenu is activated 
		// and the display template is a list
		// and more than 20 elements
		//******************************************
		if(t_TemplateName == "SimpleListMenu" && ConfigurationManager.GetModuleActivation("Paging", false) && lNode.Children.Count > 20)
		{
			// For example, a SimpleListMenu node with 25 children and the Paging module active
			// becomes PagedListMenu, while one with 20 children stays a simple list. lNode is only
			// dereferenced here after the template name has matched, which a null node never
			// produces.
			t_TemplateName = "PagedListMenu";
		}

		// Used for dynamic screen 
		if (!string.IsNullOrEmpty(overrideTemplate))
		{
			// A non-empty override replaces any template chosen above, including the paging
			// switch.
			t_TemplateName = overrideTemplate;
		}

		Style t_MenuStyle = Style.GetStyle("default");

		if (lNode != null)
		{
			t_MenuStyle = lNode.Behaviour.MainStyle;
		}
		
		// The template name is passed to Utils.CreateObjectWithInterface; if the result is null,
		// Init is skipped and null is returned.
		var menu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(t_TemplateName, typeof(IMenu<InfosEnum, InfosEnum>), out obj);
        if (menu != null)
		{
            menu.Init(lNode, parent, t_MenuStyle);
        }

        return menu;
	}

	// This is use for Link First Menu ONLY
	public IMenu<InfosEnum, InfosEnum> CreateFirstMenu(DataNode lNode, Transform parent, string TemplateName, Style pStyle)
	{
		GameObject obj;

        var menu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(TemplateName, typeof(IMenu<InfosEnum, InfosEnum>), out obj);
        if (menu != null)
		{
            menu.Init(lNode, parent, pStyle);
			// Init also receives the parent, yet the RectTransform is explicitly set under it
			// afterwards.
			menu.RectTr.SetParent(parent);

			var btn = menu.RectTr.GetComponent<Button>();
			if(btn != null)
			{
                // Each call adds one listener that captures lNode, so clicking the menu's Button
                // navigates to that node's Url.
                btn.onClick.AddListener(delegate { NavigateTo(lNode.Url); });
			}
		}

        return menu;
	}

	/// <summary>
	/// this method checks whether the menu template of the node, loaded from resources, is a popup
	/// </summary>
	/// <returns><c>true</c>, if popup menu was used, <c>false</c> otherwise.</returns>
	/// <param name="pNode">P node.</param>
	protected virtual bool IsPopupMenu(DataNode pNode)
	{
		// Loads the template prefab from Resources by the node's MainTemplate and returns IsPopup
		// of the first component that implements the menu interface; a missing prefab or no such
		// component gives false.
		var go = Resources.Load<GameObject>(pNode.Behaviour.MainTemplate);
		if (go != null)
		{
			Component[] components = go.GetComponents<Component>();
			foreach (var component in components)
			{
				if (Utils.IsAssignableFrom(component.GetType(), typeof(IMenu<InfosEnum, InfosEnum>)))
				{
					return ((IMenu<InfosEnum, InfosEnum>)component as IMenu<InfosEnum, InfosEnum>).IsPopup;
				}
			}
		}
			
		return false;
	}
	#endregion
}
