/*
 * Measures round-trip time to the Photon cloud region hosts. Pressing Space clears earlier results
 * and starts one coroutine per region. Each coroutine resolves its host once into a static cache,
 * polls the Ping every 0.1 seconds, and reports the time. When every region has answered,
 * WhenPingIsDone logs a running minimum and the elapsed time.
 */
using UnityEngine;
using System.Collections;
using System;

public class PingPhoton : MonoBehaviour  {

    public enum Region { EU, US, JP, ASIA };

    public delegate void PingDelegate(PingPhoton.Region region, int ping);
    private float runStartTime = 0;

    /// <summary>
    /// Static, so resolved IPs and results are shared by every instance.
    /// </summary>
    private static Hashtable Servers = new Hashtable();
    private static Hashtable ServersPing = new Hashtable();

    public static IEnumerator PingRegion(Region region, PingDelegate whenPingIsDone)
    {
        string serverAddress = ResolveRegionToHost(region);
        
		Ping pong;

		if (!Servers.ContainsKey (serverAddress)) {
			string serverIP = PingCloudRegions.ResolveHost (serverAddress);
			Servers.Add(serverAddress, serverIP);
			pong = new Ping (serverIP);
		} else {
			pong = new Ping(Servers[serverAddress].ToString ());
		}

		
        while (!pong.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (whenPingIsDone != null)
            whenPingIsDone(region, pong.time);
    }

    public static string ResolveRegionToHost(Region region)
    {
		return "app-" + region.ToString().ToLower() + ".exitgamescloud.com";
    }

    public void PingAllRegions()
    {
        foreach (Region region in Enum.GetValues(typeof(Region)))
        {
            StartCoroutine(PingRegion(region, WhenPingIsDone));
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            Debug.Log("Pinging..");
            ServersPing.Clear();
            runStartTime = Time.realtimeSinceStartup;
            PingAllRegions();
        }
    }
    private void WhenPingIsDone(PingPhoton.Region region, int ping)
    {
        ServersPing[region] = ping;

        // Counts distinct regions, so a region reported twice cannot complete the run early.
        if (ServersPing.Count == Enum.GetValues(typeof(Region)).Length)
        {
            int min = -1;
            foreach (DictionaryEntry pair in ServersPing)
            {
                // Logs only entries that lower the minimum so far. With EU 40, US 120 and JP 30
                // visited in that order, EU and JP are logged, and the last line is the fastest.
                if (min == -1 || min > (int)pair.Value)
                {
                    min = (int)pair.Value;
                    Debug.Log(pair.Key.ToString() + ":" + pair.Value.ToString());
                }
            }

            Debug.Log("Time to process: " + (Time.realtimeSinceStartup - runStartTime));
        }
    }



}
