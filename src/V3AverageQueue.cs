/*
 * Keeps the last length vectors and returns their average after each new one.
 */
using UnityEngine;
using System.Collections.Generic;

public class V3AverageQueue {

    private int length;
    private List<Vector3> queue;

    public V3AverageQueue(int length) {
        this.length = length;

        queue = new List<Vector3>();
    }
    public Vector3 Update(Vector3 next) {
        // Evicts the oldest entries first, so the window never exceeds length.
        while (queue.Count >= length) {
            queue.RemoveAt(0);
        }
        queue.Add(next);
        return EdUtils.Average(queue);
    }
}
