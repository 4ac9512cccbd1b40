using System.Collections;
using UnityEngine;

// A Cluster is a hierarchical grouping of the provided dataset.
// The clusters can be displayed either in a list or a tree
// Public attributes and methods are accessed and called by Cluster converters (see MeshPipsAtlasCluster.cs and MeshPipsAtlasClusterList.cs)
public class Cluster<T> {
    public int identifier;
    public float x,y,z;
    public float distanceBetweenChildren;
    public Cluster<T> firstChild,secondChild,parent;
    public int activeDescendantLeavesCounter;
    public T data;

	public Cluster(int ident, float xPos, float yPos, float zPos, float d,
        Cluster<T> child1=null, Cluster<T> child2=null) {
        identifier = ident;
        x = xPos;
        y = yPos;
        z = zPos;
        distanceBetweenChildren = d;
        parent = null;
        firstChild = child1;
        secondChild = child2;
		activeDescendantLeavesCounter = 0;
    }

    public void SetParent(Cluster<T> n){
        parent = n;
    }

	// --> in a binary tree each node has exactly one sibling
    public Cluster<T> GetSibling(){
       // Throws on the root, whose parent is null. Siblings are matched by identifier, so
       // identifiers must be unique within the hierarchy.
       Cluster<T> myParentsFirstChild = parent.firstChild;
       if(identifier == myParentsFirstChild.identifier)
           return parent.secondChild;
       else
           return myParentsFirstChild;
    }

	// --> a leaf is a node without children
    public bool IsLeaf(){
        return (distanceBetweenChildren < 0);
    }

	// --> the root of a binary tree is a node without parent
    public bool IsRoot(){
        return parent == null;
    }
}


// A Cluster Hierarchy is a structure that results from a recursive clustering algorithm. In our case, the recursive clustering algorithm
// is agglomerative hierarchical clustering (see https://en.wikipedia.org/wiki/Hierarchical_clustering)
// This structure is a list with a maximum capacity of n + n - 1, where n is the size of the original dataset
public class ClusterHierarchy<T> {

	// --> list of clusters. Should be of size total items + total clusters = "total items" + "total items" - 1 per definition
    public Cluster<T>[] nodes;

	// --> The actual number of clusters at current time step. Slowly increments from zero to "total items" - 1
    public int currentNumberOfNodes;

	// --> false until the clustering algorithm is over
    public bool isDone;

    /// <summary>
    /// One slot per leaf plus one per merge: n leaves need n - 1 merges, e.g. 4 items give 7 slots.
    /// An empty array gives size -1 and throws.
    /// </summary>
    public ClusterHierarchy(T[] dataArray) {
        isDone = false;
        nodes = new Cluster<T>[dataArray.Length * 2 - 1];
        currentNumberOfNodes = 0;
    }

    /// <summary>
    /// Every slot must already be filled, so only call this after the build has completed.
    /// </summary>
    public void ResetClustersStates(){
        for (int c = 0; c < nodes.Length; c++) {
            nodes[c].activeDescendantLeavesCounter = 0;
        }
    }

    // Clustering is cut into several subrutines so that the application can resume its work while the heavy computation takes place
    public IEnumerator BuildFromDistanceMatrixAndDataArray(DistanceMatrix dm, T[] dataArray, CompletionPercentageDisplayer displayer=null){
		// --> creates cluster of zero with the one item of the original dataset
		// --> in fact the original dataset is a list of clusters with zero
        for (int i = 0; i<dm.count; i++){
            // Leaf i sits at slot i, matching both the distance matrix row identifier and
            // dataArray index i.
            nodes[i] = new Cluster<T>(i, dm.xs[i], dm.ys[i], dm.zs[i], -1);
        }
        yield return null;


        float distanceBetweenChildren = float.MaxValue;
        // Merged nodes take slots n..2n-2 in creation order, so children always have lower indices
        // than their parent.
        currentNumberOfNodes = dm.count;

		// --> while more than one item is to be clustered
        while(dm.count > 1){
			// --> looks for cluster pair that have the minimum distance in the Euclidean space
            int[] indices = dm.ComputeMinDistIndices();
            int distanceMatrixAIndex = indices[0];
            int distanceMatrixBIndex = indices[1];

			// --> computes distance between two selected items
            distanceBetweenChildren = dm.GetDist(distanceMatrixAIndex, distanceMatrixBIndex);

			// --> new cluster is located at the barycenter of the two selected clusters
            float x = (dm.xs[distanceMatrixAIndex] + dm.xs[distanceMatrixBIndex])/2;
            float y = (dm.ys[distanceMatrixAIndex] + dm.ys[distanceMatrixBIndex])/2;
            float z = (dm.zs[distanceMatrixAIndex] + dm.zs[distanceMatrixBIndex])/2;

			// --> prepares the list of clusters
            int id = currentNumberOfNodes;
            // dm.identifiers maps a matrix row, which shifts as rows are deleted, back to its node
            // slot.
            Cluster<T> theFirstChild = nodes[dm.identifiers[distanceMatrixAIndex]];
            Cluster<T> theSecondChild = nodes[dm.identifiers[distanceMatrixBIndex]];

			// --> current number of nodes is incremented
            nodes[currentNumberOfNodes] = new Cluster<T>(id, x, y, z, distanceBetweenChildren, theFirstChild, theSecondChild);
            theFirstChild.SetParent(nodes[currentNumberOfNodes]);
            theSecondChild.SetParent(nodes[currentNumberOfNodes]);

			// --> the two pair-clustered items are deleted from the distance matrix
            dm.DeleteItem(distanceMatrixAIndex);
            dm.DeleteItem(distanceMatrixBIndex);

			// --> the new cluster is added to the distance matrix
            dm.AddItem(id,x, y, z);


			// --> a new cluster has been added to the system. A new iteration in the algorithm begins
            currentNumberOfNodes++;

            if (displayer != null) {
                // Fraction of merges done, e.g. 4 items: after the first merge (5 - 4) / (7 - 4) =
                // 1/3.
                displayer((float)(currentNumberOfNodes-dataArray.Length)/(float)(nodes.Length-dataArray.Length));
			}

            // Yields once per merge so the clustering spreads over frames.
            yield return null;
        }


		// --> the erased elements of the distance matrix have been stored recursively in the cluster list
        for (int i = 0; i < dataArray.Length; i++) {
            nodes[i].data = dataArray[i];
        }

        isDone = true;
    }
}
