/*
 * Fills a UI block with a coloured title and its values. One value is shown as plain text on the
 * Grid object. Several values become dotted rows built from the EvlalinDotText prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class EvlalinBloc : MonoBehaviour {

    private Transform grid;
    public void SetValues(string pTitle, string[] values, Sprite dot, Color dotColor, Color titleColor)
    {
        transform.Find("Title").GetComponent<Text>().text = pTitle; transform.Find("Title").GetComponent<Text>().color = titleColor;
        grid = transform.Find("Grid");
        // Destroy is deferred to the end of the frame, so the old rows still sit under the grid
        // while the new ones are added.
        foreach (Transform lChild in grid)
        {
            Destroy(lChild.gameObject);
        }
        Text lText = grid.GetComponent<Text>();
        // With exactly one value, the grid's own Text shows it, and the layout is removed because
        // there are no rows to arrange.
        if(values.Length == 1)
        {
            lText.text = values[0];
            Destroy(grid.GetComponent<CustomGridLayout>());
        }
        else
        {
            foreach (string str in values)
            {
                // Empty or null entries produce no row, so {"a", "", "b"} yields two rows.
                if (!string.IsNullOrEmpty(str))
                {
                    GameObject lObj = GameObject.Instantiate(Resources.Load<GameObject>("EvlalinDotText"));
                    lObj.GetComponentInChildren<Image>().sprite = dot;
                    lObj.GetComponentInChildren<Image>().color = dotColor;
                    lObj.GetComponentInChildren<Text>().text = str;
                    lObj.transform.SetParent(grid);
                }
            }
            // In list mode the grid's plain Text is removed so it does not draw behind the rows.
            // An empty array also lands here and leaves an empty grid.
            Destroy(lText);
        }
    }
}
