/*
 * Keeps a rolling average of latency over the last five measurements. The constructor sends one
 * LatencyMeasureAction with no callback. updateLatency then sends a new action every five seconds,
 * and its completion stores the result in a ring buffer and recomputes the average. Each run
 * schedules the next one on the GameClient's coroutines.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Warlanders.Networking
{
	public class LatencyMeasure
	{
		private const byte MAX_MEASUREMENTS = 5;
		private const float UPDATE_FREQ_SEC = 5;

		private int latencyAvgMS;
		private int[] latencyMeasures;
		private byte indx;
		private LatencyMeasureAction latencyMAc;
		private GameClient cl;

		public LatencyMeasure(GameClient gameClient)
		{
			cl = gameClient;
			latencyMeasures = new int[MAX_MEASUREMENTS];
			latencyMAc = new LatencyMeasureAction(cl, null);
			latencyMAc.send();
			cl.StartCoroutine(updateLatency(UPDATE_FREQ_SEC));
		}

		private IEnumerator updateLatency(float waitSec)
		{
            yield return new WaitForSeconds(waitSec);
			Action<ClientAction> onComplete = delegate (ClientAction s)
			{
				latencyMeasures[indx % MAX_MEASUREMENTS] = latencyMAc.getLatencyMS();
				// indx counts from 0 to 9 and then wraps to 5, so once the buffer is full it stays
				// at 5 or more while indx % 5 keeps cycling through the slots.
				indx = (byte)(indx + 1 < 2 * MAX_MEASUREMENTS ? indx + 1 : MAX_MEASUREMENTS);
				latencyAvgMS = calculateLatencyMSAvg();
			};
			latencyMAc = new LatencyMeasureAction(cl, onComplete);
			latencyMAc.send();
			cl.StartCoroutine(updateLatency(UPDATE_FREQ_SEC));

		}

		private int calculateLatencyMSAvg()
		{
			int latencyAvgMS = 0;
			// Before the buffer fills, only the first indx slots are averaged; after three
			// results, slots 0 to 2 are summed and divided by 3.
			int maxNumberOfMeasurements = indx > MAX_MEASUREMENTS ? MAX_MEASUREMENTS : indx;
			for (int i = 0; i < maxNumberOfMeasurements; i++)
			{
				latencyAvgMS += latencyMeasures[i];
			}
			return Mathf.FloorToInt(latencyAvgMS / maxNumberOfMeasurements);
		}

		public int getLatencyAvgMS()
		{
			return latencyAvgMS;
		}
	}
}
