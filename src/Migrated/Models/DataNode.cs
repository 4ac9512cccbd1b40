/*
 * Represents one entry of the loaded content tree, holding its id, path, display name and raw
 * JSON. It builds a Behavior from the optional "behaviour" object and collects the ids of children
 * that the 3D display should skip. DataManager appends children as it builds the tree, and setting
 * MapObject links the map object back to this node.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class DataNode
{
    private const string cTypeKey = "type";
    private const string cIgnoreMenu3DKey = "ignoremenu3D";
    private const string cIgnoreRepresentation3D = "ignorerepresentation3D";
    private const string cBehaviourKey = "behaviour";
    private const string cContentKey = "content";
    private const string cFunctionsKey = "functions";
    private const string cNameKey = "nom";

    private MapObject mMapObj;
    

    public List<DataNode> Children { get; private set; } = new List<DataNode>();
    /// <summary>
    /// Ids read from the "ignoremenu3D" and "ignorerepresentation3D" arrays, concatenated in that
    /// order; Displayer3D does not show children with these ids.
    /// </summary>
    public List<string> IgnoreDisplay3DChildren { get; private set; } = new List<string>(); 

    public DataNode(string pId, string pURL, JSONNode pNode,string pName)
    {
        Id = pId;
        Url = pURL;
        JSONNode = pNode;
        Name = pName;

        Children = new List<DataNode>();

        // Behaviour is never null: when there is no "behaviour" object, it is built from null.
        if (JSONNode != null && JSONNode[cBehaviourKey] != null)
        {
            Behaviour = new Behavior(JSONNode[cBehaviourKey], this);
        }
        else
        {
            Behaviour = new Behavior(null, this);
        }

        if (pNode != null)
        {
            if (pNode[cIgnoreMenu3DKey] != null)
            {
                for(int i = 0; i < pNode[cIgnoreMenu3DKey].Count;++i)
                {
                    IgnoreDisplay3DChildren.Add(pNode[cIgnoreMenu3DKey][i].Value);
                }
            }
            
            if(pNode[cIgnoreRepresentation3D] != null)
            {
                for (int i = 0; i < pNode[cIgnoreRepresentation3D].Count; ++i)
                {
                    IgnoreDisplay3DChildren.Add(pNode[cIgnoreRepresentation3D][i].Value);
                }
            }
        }
    }

    protected DataNode()
    {

    }

    #region Properties
    /// <summary>
    /// this is the template id, not the element id
    /// </summary>
    public string Id { get; private set; }
    public string Name { get; private set; }
    public string Url { get; private set; }
    public Behavior Behaviour { get; private set; }
    public JSONNode JSONNode { get; private set; }
    /// <summary>
    /// Falls back to the whole node when there is no "content" key; FunctionNode below does the
    /// same for "functions".
    /// </summary>
    public JSONNode ContentNode
    {
        get
        {
            if (JSONNode[cContentKey] != null)
            {
                return JSONNode[cContentKey];
            }
            else
            {
                return JSONNode;
            }
        }
    }

    public JSONNode FunctionNode
    {
        get
        {
            if (JSONNode[cFunctionsKey] != null)
            {
                return JSONNode[cFunctionsKey];
            }
            else
            {
                return JSONNode;
            }
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Returns true unless the path ends in "/", which happens when the id is empty, e.g. "/menu/".
    /// </summary>
    public bool IsALeaf()
    {
        return !Url.EndsWith("/");
    }

    #endregion

    public MapObject MapObject
    {
        get { return mMapObj; }
        // Assigning a non-null map object points its Data back at this node; assigning null stores
        // null and leaves the old map object untouched.
        set
        {
            mMapObj = value;
            if (mMapObj != null)
            {
                mMapObj.Data = this;
            }
        }
    }

    public void AddChild (DataNode pNode)
    {
        Children.Add(pNode);
    }
}
