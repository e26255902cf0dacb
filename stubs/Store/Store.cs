// Stand-in for the app store's billing, which answers unpaid: a purchase is answered on a later frame,
// and only a test's own call (SetPaidForTest) makes the answer paid. Host.Reset sets it back to unpaid.
using System;
using UnityEngine;

public static class Store
{
    static bool s_Paid;

    static Store()
    {
        Host.Resetting += () => s_Paid = false;
    }

    // Asks to buy the product. The answer comes on a later frame (the next Update after the call), never
    // inside this call: true = paid.
    public static void Purchase(string productId, Action<bool> onResult)
    {
        GameObject go = new GameObject("Store (" + productId + ")");
        UnityEngine.Object.DontDestroyOnLoad(go);
        StoreAnswer answer = go.AddComponent<StoreAnswer>();
        answer.m_Paid = s_Paid;
        answer.m_OnResult = onResult;
        answer.m_Frame = Time.frameCount;
    }

    // Only a test's own call may make the store answer paid. Nothing else sets it; Host.Reset sets it back
    // to unpaid.
    public static void SetPaidForTest(bool paid)
    {
        s_Paid = paid;
    }
}

// Delivers one answer on the first Update of a frame after the purchase, then removes itself.
internal sealed class StoreAnswer : MonoBehaviour
{
    internal bool m_Paid;
    internal Action<bool> m_OnResult;
    internal int m_Frame;
    bool m_Answered;

    void Update()
    {
        if (Time.frameCount == m_Frame || m_Answered)
            return;
        m_Answered = true;
        Destroy(gameObject);
        if (m_OnResult != null)
            m_OnResult(m_Paid);
    }
}
