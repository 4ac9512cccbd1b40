/*
 * Turns an HTML-like string into an HTMLNode tree in a single forward pass over a StringReader.
 * Parse alternates between reading text up to the next '<' and handling what follows. Comments are
 * skipped, an opening tag becomes a child and the new current node, and a closing or self-closing
 * tag steps back to the parent. ReadParameters collects quoted attributes. Every read loop is
 * capped by hardlimit; hitting the cap sets a static flag that ends Parse with null.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// content holds the text pieces around the children: the piece before the first child, then one
/// after each child, which is how HTMLCreator.GetContentText reads them.
/// </summary>
public class HTMLNode
{
    public HTMLNode parent;
    public string tag;
    public List<string> content;
    public List<HTMLNode> children;
    public Dictionary<string, string> parameters;

    public HTMLNode()
    {
        content = new List<string>();
        children = new List<HTMLNode>();
        parameters = new Dictionary<string, string>();
    }
}

public class HTMLParser
{
    /// <summary>
    /// Cap on the characters read by a single read loop; Parse resets the flag, and any loop that
    /// reaches the cap sets it.
    /// </summary>
    static int hardlimit = 10000;
    static bool hasReachedHardLimit = false;

    public static HTMLNode Parse(StringReader file, out int numberOfChildren)
    {
        HTMLNode root = new HTMLNode();
        HTMLNode currentNode = null;
        HTMLNode currentParent = root;
        bool hasJustClosed = false;
        string buffer = "";
        hasReachedHardLimit = false;
        // Starts at 1 to count the root.
        numberOfChildren = 1;

        while (!hasReachedHardLimit)
        {
            // Text is kept in buffer across comments, so text split by a comment reaches the node
            // as one piece.
            buffer += ReadUntil("<", file);
            if (file.Peek() == '!')
            {
                ReadUntil("-->", file);
            }
            else
            {
                currentParent.content.Add(buffer);
                buffer = "";

                if (file.Peek() != '/')
                {
                    // The first tag found fills the root itself; each later opening tag becomes a
                    // new child.
                    if (!string.IsNullOrEmpty(currentParent.tag))
                    {
                        currentNode = new HTMLNode();
                        currentNode.parent = currentParent;
                        currentParent.children.Add(currentNode);
                        numberOfChildren++;
                        currentParent = currentNode;
                    }

                    // The tag name stops at a space, '>' or '/', and that character is left for
                    // ReadParameters.
                    currentParent.tag = ReadUntil(new List<char> { ' ', '>', '/' }, file);
                    currentParent.parameters = ReadParameters(file, out hasJustClosed);

                    //Go back to parent tag
                    if (hasJustClosed)
                    {
                        if (currentParent.parent != null)
                        {
                            currentParent = currentParent.parent;
                        }
                        else
                        {
                            //Tag HTML
                            root.content.RemoveAt(0);
                            return root;
                        }
                    }
                }
                else
                {
                    // A closing tag's name is not compared with the open tag; any closing tag ends
                    // the current node. Closing the root drops its first content piece, the text
                    // before its opening tag, and returns the tree.
                    ReadUntil(">", file);

                    //Go back to parent tag
                    if (currentParent.parent != null)
                    {
                        currentParent = currentParent.parent;
                    }
                    else
                    {
                        //Tag HTML
                        root.content.RemoveAt(0);
                        return root;
                    }
                }
            }
        }
        if (hasReachedHardLimit)
        {
            Debug.LogError("HTMLParser : Hard limit has been reached, check the format of your html file. " + currentParent.tag);
        }
        return null;
    }

    /// <summary>
    /// Reads attributes up to '&gt;', which ends the tag even inside quotes. Characters outside
    /// quotes build the key and '=' is dropped. The closing quote stores the pair under a trimmed,
    /// lower-case key. Example: width="50%" style="Title" gives width 50% and style Title.
    /// </summary>
    static Dictionary<string, string> ReadParameters(StringReader file, out bool closed)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();

        string key = "";
        string value = "";
        char c;
        bool isInQuotes = false;
        closed = false;

        int counter = 0;

        while ((c = (char)file.Read()) != '>' && c != '\0' && counter < hardlimit)
        {
            switch (c)
            {
                case '"':
                    if (isInQuotes)
                    {
                        // A pair is stored only at its closing quote, so a flag needs a quoted
                        // value such as noslideshow=""; a repeated key makes Dictionary.Add throw.
                        param.Add(key.Trim().ToLower(), value.Trim());
                        key = "";
                        value = "";
                    }
                    isInQuotes = !isInQuotes;
                    break;
                case '/':

                    // A '/' just before '>' marks a self-closing tag; elsewhere, as in paths, it
                    // is kept.
                    if (file.Peek() == '>')
                    {
                        closed = true;
                    }
                    else
                    {
                        if (isInQuotes)
                        {
                            value += c;
                        }
                        else
                        {
                            key += c;
                        }
                    }
                    break;
                case '=':
                    break;
                default:
                    if (isInQuotes)
                    {
                        value += c;
                    }
                    else
                    {
                        key += c;
                    }
                    break;
            }

            counter++;
        }
        if (counter == hardlimit)
        {
            Debug.LogError("ReadParameters has reached hard limit.");
            hasReachedHardLimit = true;
        }
        return param;
    }

    /// <summary>
    /// Reads one character at a time until the text ends with pattern, then cuts the pattern off,
    /// so the pattern is consumed but not returned.
    /// </summary>
    static string ReadUntil(string pattern, StringReader file)
    {
        string value = "";

        int counter = 0;
        while (!value.EndsWith(pattern) && file.Peek() != '\0' && counter < hardlimit)
        {
            value += (char)file.Read();
            counter++;
        }
        if (counter == hardlimit)
        {
            Debug.LogError("ReadUntil '" + pattern + "' has reached hard limit.");
            hasReachedHardLimit = true;
        }

        value = value.Remove(value.Length - pattern.Length);
        return value;
    }

    /// <summary>
    /// Stops before any of the given characters without consuming it.
    /// </summary>
    static string ReadUntil(List<char> patterns, StringReader file)
    {
        string value = "";
        int counter = 0;
        while (!patterns.Contains((char)file.Peek()) && file.Peek() != '\0' && counter < hardlimit)
        {
            value += (char)file.Read();
            counter++;
        }
        if (counter == hardlimit)
        {
            Debug.LogError("ReadUntil list<char> has reached hard limit.");
            hasReachedHardLimit = true;
        }

        return value;
    }
}
