/*
 * Keeps points in parallel arrays sized 2n-1, with the live entries packed at positions
 * 0..count-1. ComputeAll fills them and the pairwise distance table. ClusterHierarchy then
 * repeatedly takes the closest pair from ComputeMinDistIndices, removes both with DeleteItem and
 * appends their merge with AddItem, so count drops by one per merge. Because positions shift on
 * every delete, only identifiers name a point across calls.
 */
using System;
using System.Threading;
using UnityEngine;

public class DistanceMatrix {
    /// <summary>
    /// Identifier of the point at each position, with -1 in slots never filled; it moves with its
    /// point when DeleteItem shifts entries.
    /// </summary>
    public int[] identifiers;
    public bool[] enabled;
    public float[] xs;
    public float[] ys;
    public float[] zs;
    public float[][] dMatrix;
    Thread computingThread;

    /// <summary>
    /// maxCount is 2n-1 for n input points: room for the n originals plus the n-1 merged clusters a
    /// full clustering creates.
    /// </summary>
    public int count, maxCount;

    public float minDist = float.MaxValue;
    /// <summary>
    /// The same array is rewritten in place by ComputeAll and ComputeMinDistIndices, so a caller
    /// must copy both values before the next call.
    /// </summary>
    public int[] minDistIndices;

    /// <summary>
    /// Set only by ComputeAllWorker, once the background fill has finished.
    /// </summary>
    public bool setupDone;

    public DistanceMatrix(float[] pts_x, float[] pts_y, float[] pts_z){
        minDistIndices = new int[2];
        minDistIndices[0] = -1;
        minDistIndices[1] = -1;

        setupDone = false;

        ComputeAll(pts_x, pts_y, pts_z);
    }

    public override string ToString()
    {
        string tmp = "";

        // Prints every slot up to maxCount, including slots that are unused or no longer live.
        for (int i = 0; i < maxCount; i++)
        {
            for (int j = 0; j < maxCount; j++)
            {
                tmp += dMatrix[i][j].ToString() + "\t\t";
            }
            tmp += "\n";
        }
        return tmp;
    }

    /// <summary>
    /// Indices are current positions in the packed arrays, not identifiers.
    /// </summary>
    public float EuclideanDistance(int pIdx, int qIdx){
        return (float) Math.Sqrt(
            ((xs[qIdx] - xs[pIdx]) * (xs[qIdx] - xs[pIdx]))
            + ((ys[qIdx] - ys[pIdx]) * (ys[qIdx] - ys[pIdx]))
            + ((zs[qIdx] - zs[pIdx]) * (zs[qIdx] - zs[pIdx]))
            );
    }

    /// <summary>
    /// Runs on computingThread after ComputeAllThreaded has allocated the arrays. Rows of dMatrix
    /// are created here, so they stay null until setupDone is true.
    /// </summary>
    void ComputeAllWorker(){
        for (int i = 0; i < maxCount; i++){
            identifiers[i] = -1;
            dMatrix[i] = new float[maxCount];
        }

        for (int i = 0; i < count; i++){
            enabled[i] = true;
			identifiers[i] = i;
            for (int j = 0; j < count; j++)
            {
                dMatrix[i][j] = 0;
                if (i != j) {
                    dMatrix[i][j] = EuclideanDistance(i, j);
                    if(dMatrix[i][j] < minDist){
                        minDist = dMatrix[i][j];
                        minDistIndices = new int[] { i, j };
                    }
                }
            }
        }
        setupDone = true;
    }


    public void ComputeAll(float[] pts_x, float[] pts_y, float[] pts_z) {
        if (pts_x.Length != pts_y.Length || pts_x.Length != pts_z.Length)
        {
            Debug.LogError("Error in DistanceMatrix.ComputeAll: xs ys and zs don't have the same size");
            return;
        }

        count = pts_x.Length;
        // For example, 4 points give maxCount 7. An empty input gives -1, and the array allocation
        // below then throws.
        maxCount = count * 2 - 1;
        identifiers = new int[maxCount];
        enabled = new bool[maxCount];
        xs = new float[maxCount];
        ys = new float[maxCount];
        zs = new float[maxCount];
        // Only the first count slots get coordinates; the rest are filled by AddItem.
        Array.Copy(pts_x, xs, count);
        Array.Copy(pts_y, ys, count);
        Array.Copy(pts_z, zs, count);
        dMatrix = new float[maxCount][];
        
        for (int i = 0; i < maxCount; i++){
            identifiers[i] = -1;
            dMatrix[i] = new float[maxCount];
        }

        for (int i = 0; i < count; i++){
            enabled[i] = true;
            identifiers[i] = i;
            // Both triangles are filled; the diagonal stays 0. The strict < keeps the first pair
            // found when distances tie.
            for (int j = 0; j < count; j++)
            {
                dMatrix[i][j] = 0;
                if (i != j) {
                    dMatrix[i][j] = EuclideanDistance(i, j);
                    if(dMatrix[i][j] < minDist){
                        minDist = dMatrix[i][j];
                        minDistIndices[0] = i;
                        minDistIndices[1] = j;
                    }
                }
            }
        }
    }

    public void ComputeAllThreaded(float[] pts_x, float[] pts_y, float[] pts_z) {
        computingThread = new Thread(ComputeAllWorker);

        if (pts_x.Length != pts_y.Length || pts_x.Length != pts_z.Length)
        {
            Debug.LogError("Error in DistanceMatrix.ComputeAll: xs ys and zs don't have the same size");
            return;
        }

        count = pts_x.Length;
        maxCount = count * 2 - 1;
        identifiers = new int[maxCount];
        enabled = new bool[maxCount];
        xs = new float[maxCount];
        ys = new float[maxCount];
        zs = new float[maxCount];
        Array.Copy(pts_x, xs, count);
        Array.Copy(pts_y, ys, count);
        Array.Copy(pts_z, zs, count);
        dMatrix = new float[maxCount][];

        // A newly created Thread is not yet alive, so the worker is started here.
        if (!computingThread.IsAlive){
            computingThread.Start();
        }
    }

    /// <summary>
    /// Reads the cached table, whereas GetDist below recomputes from coordinates.
    /// </summary>
    public float GetDist0(int aIdx, int bIdx)
    {
        return dMatrix[aIdx][bIdx];
    }
    public float GetDist(int aIdx, int bIdx)
    {
        return EuclideanDistance(aIdx, bIdx);
    }

    public int[] ComputeMinDistIndices0()
    {
        // Pairs whose distance is not below this start value are never chosen, leaving both
        // indices at -1.
        minDist = 9999999f;
        minDistIndices[0] = -1;
        minDistIndices[1] = -1;
        
        for (int i = 1; i < count; i++)
        {
            for (int j = 0; j < i; j++)
            {
                if (i != j){
                    float tmp = dMatrix[i][j];
                    if (tmp < minDist)
                    {
                        minDist = tmp;
                        minDistIndices[0] = i;
                        minDistIndices[1] = j;
                    }
                }
            }
        }
        return minDistIndices;
    }

    public int[] ComputeMinDistIndices()
    {
        minDist = float.MaxValue;
        minDistIndices[0] = -1;
        minDistIndices[1] = -1;
        
        // Only pairs with j < i are scanned, so each pair is checked once and indices[0] is always
        // the larger position. Removing indices[0] first therefore leaves indices[1] where it was.
        // With count below 2, both stay -1.
        for (int i = 1; i < count; i++)
        {
            for (int j = 0; j < i; j++)
            {
                if (i != j){
                    // Recomputes from coordinates instead of reading dMatrix.
                    float tmp = GetDist(i,j);
                    if (tmp < minDist)
                    {
                        minDist = tmp;
                        minDistIndices[0] = i;
                        minDistIndices[1] = j;
                    }
                }
            }
        }
        return minDistIndices;
    }

    public void DeleteItem(int idx)
    {

        // Shifts every per-point array and row reference one step left from idx. For example, with
        // count 4 and idx 1, the entries at 2 and 3 move to 1 and 2.
        for (int i = idx; i < count - 1; i++)
        {
            identifiers[i] = identifiers[i+1];
            enabled[i] = enabled[i+1];
            xs[i] = xs[i+1];
            ys[i] = ys[i+1];
            zs[i] = zs[i+1];
            dMatrix[i] = dMatrix[i+1];
        }

        for (int i = 0; i < count - 1; i++)
        {
            // Then removes column idx from every remaining row by shifting later columns left.
            for (int j = idx; j < count - 1; j++)
            {
                dMatrix[i][j] = dMatrix[i][j + 1];
            }
        }
        count--;
    }

    public void AddItem(int ident, float x, float y, float z)
    {
        // Refuses the insert when fewer than two slots remain, logging and leaving the matrix
        // unchanged.
        if (count + 1 >= maxCount)
        {
            Debug.LogError("cannot add item, maxCount reached");
            return;
        }

        identifiers[count] = ident;
        enabled[count] = true;
        xs[count] = x;
        ys[count] = y;
        zs[count] = z;


        // Fills the new row and column with distances to every live point before count grows to
        // include the new entry.
        for (int i = 0; i < count; i++)
        {
            if (i != count){
                dMatrix[count][i] = EuclideanDistance(count, i);
            }else{
                dMatrix[count][i] = 0;
            }
        }
        for (int i = 0; i < count; i++)
        {
            dMatrix[i][count] = EuclideanDistance(i, count);
        }
        count++;
    }
}
