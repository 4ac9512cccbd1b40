/*
 * Receives the active tiles' names after registering with IWorldManager.
 */
using System.Collections.Generic;

public interface INodeUpdateListener
{
    void UpdateActiveNodes(List<string> pActiveTiles);
}
