/*
 * Downloads a binary server list, pings each entry and adds a button for it once its ping is known
 * or has timed out. FillButtons, and so RefreshHosts through Refill, starts the download
 * coroutine. GetServerlist reads the records one at a time and starts the next only when no ping
 * is pending. Pending pings are tracked in serverPings so that OnDestroy can release them along
 * with the download and the streams.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ServersMenu : ListMenu
{
		[SerializeField]
		protected RectTransform contentPanel;

		[SerializeField]
		private string serverlistURL;

		private WWW www;

		private MemoryStream memStream;

		private BinaryReader reader;

		private HostData[] hostList;

		private List<Ping> serverPings = new List<Ping>();

		private List<ServerInfo> servers = new List<ServerInfo>();

		public override void FillButtons(params object[] args)
		{
				base.StartCoroutine(this.GetServerlist());
		}

		public void RefreshHosts()
		{
				this.Refill();
		}

		public void Localhost()
		{
				this.gameMan.clNetMan.ConnectToServer(this.gameMan.localHost);
		}

		private void OnGUI()
		{
				// An unlabeled 6x6-pixel button in the top-left corner starts a server.
				if (GUI.Button(new Rect(0f, 0f, 6f, 6f), string.Empty)) {
						this.gameMan.UI.StartServer();
				}
		}

		private IEnumerator PingServer(ServerInfo serverInfo)
		{
				// Skips the first seven characters of the address, which must be at least seven
				// characters long or Substring throws.
				Ping serverPing = new Ping(serverInfo.address.Substring(7));
				this.servers.Add(serverInfo);
				this.serverPings.Add(serverPing);
				// 500 ms is both the wait limit and the value kept when no reply arrives in time;
				// 500 * 0.001 gives a half-second deadline.
				serverInfo.ping = 500;
				float endTime = Time.time + serverInfo.ping * 0.001f;
				while (Time.time < endTime) {
						if (serverPing.isDone) {
								serverInfo.ping = serverPing.time;
								break;
						}
						yield return null;
				}
				this.CreateButton(serverInfo);
				this.servers.Remove(serverInfo);
				this.serverPings.Remove(serverPing);
				serverPing.DestroyPing();
		}

		protected void OnDestroy()
		{
				if (this.www != null) {
						this.www.Dispose();
				}
				if (this.memStream != null) {
						this.memStream.Dispose();
				}
				if (this.reader != null) {
						this.reader.Close();
				}
				foreach (Ping serverPing in this.serverPings) {
						if (serverPing != null) {
								serverPing.DestroyPing();
						}
				}
		}

		private IEnumerator GetServerlist()
		{
				// The using blocks dispose the download and the streams when the coroutine ends,
				// including on yield break; OnDestroy covers the case where the object dies first.
				using (this.www = new WWW(this.serverlistURL)) {
						yield return this.www;
						using (this.memStream = new MemoryStream(this.www.bytes)) {
								using (this.reader = new BinaryReader(this.memStream)) {
										Stream stream = this.reader.BaseStream;
										while (stream.Position < stream.Length) {
												// servers holds only entries still being pinged, so
												// one new record is read only when none is pending.
												while (this.servers.Count < 1) {
														// Each record is two strings followed by two bytes,
														// and the arguments are read left to right in that
														// order.
														ServerInfo serverInfo = new ServerInfo(this.gameMan, this.contentPanel, this.reader.ReadString(), this.reader.ReadString(), this.reader.ReadByte(), this.reader.ReadByte());
														base.StartCoroutine(this.PingServer(serverInfo));
														// Stops right after starting the last ping, which
														// finishes in its own coroutine.
														if (stream.Position >= stream.Length) {
																yield break;
														}
														yield return null;
												}
												yield return null;
										}
								}
						}
				}
		}
}
