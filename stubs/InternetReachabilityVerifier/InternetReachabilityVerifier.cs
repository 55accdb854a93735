// Stand-in for the Internet Reachability Verifier asset: verified when the game server URL answers, offline otherwise.
using System;
using BestHTTP;
using UnityEngine;

namespace DorteRia
{
	public class InternetReachabilityVerifier : MonoBehaviour
	{
		public enum Status
		{
			Offline,
			PendingVerification,
			Error,
			Mismatch,
			NetVerified
		}

		public Status status { get; private set; } = Status.PendingVerification;

		void Start() {
			HTTPRequest request = new HTTPRequest(new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://star-trailer.example/v1"), OnAnswer);
			request.ConnectTimeout = TimeSpan.FromSeconds(2);
			request.Timeout = TimeSpan.FromSeconds(2);
			request.Send();
		}

		// Called on the main thread by the HTTP runner's Update.
		void OnAnswer(HTTPRequest request, HTTPResponse response) {
			status = response != null ? Status.NetVerified : Status.Offline;
		}
	}
}
