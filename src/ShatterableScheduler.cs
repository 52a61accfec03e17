using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued ShatterOrders a few per frame, so a blast that reaches many shatterables does not
/// cut them all in one frame. It makes its own object on the first order of a scene.
/// </summary>
public class ShatterableScheduler : MonoBehaviour
{
    private const int OrdersPerFrame = 2;

    private static ShatterableScheduler instance;
    private readonly Queue<ShatterOrder> orders = new Queue<ShatterOrder>();

    public static void Add(ShatterOrder order)
    {
        if (instance == null)
        {
            instance = new GameObject("ShatterableScheduler").AddComponent<ShatterableScheduler>();
        }
        instance.orders.Enqueue(order);
    }

    private void Update()
    {
        for (int i = 0; i < OrdersPerFrame && orders.Count > 0; i++)
        {
            orders.Dequeue().Execute();
        }
    }
}
