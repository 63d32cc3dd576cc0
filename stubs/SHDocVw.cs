// Stand-in for Internet Explorer: the SHDocVw automation that IeDriver drives, which no machine
// here has. Each window is drawn nowhere; it loads real pages over http, https and file, and
// parses and scripts them with AngleSharp and AngleSharp.Js.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AngleSharp;
using AngleSharp.Browser;
using AngleSharp.Dom;
using AngleSharp.Io;
using mshtml;

namespace SHDocVw
{
	public enum tagREADYSTATE
	{
		READYSTATE_UNINITIALIZED	= 0,
		READYSTATE_LOADING			= 1,
		READYSTATE_LOADED			= 2,
		READYSTATE_INTERACTIVE		= 3,
		READYSTATE_COMPLETE			= 4
	}

	public interface IWebBrowser2
	{
		object Document { get; }
	}

	public interface InternetExplorer : IWebBrowser2
	{
		bool Busy { get; }
		tagREADYSTATE ReadyState { get; }
		int HWND { get; }
		bool Visible { get; set; }
		string LocationURL { get; }
		string LocationName { get; }
		void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
		void Refresh();
		void GoBack();
		void GoForward();
		void Stop();
		void Quit();
	}

	public class InternetExplorerClass : InternetExplorer
	{
		private static int iLastHandle = 0x10000;
		private readonly int iHandle = Interlocked.Increment(ref iLastHandle);
		private readonly IBrowsingContext Context;
		private readonly HttpClient Client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

		//
		// The window's own history of shown addresses; AngleSharp keeps none
		//
		private readonly List<string> History = new List<string>();
		private int iHistoryIndex = -1;

		private volatile IDocument ShownDocument = null;
		private volatile bool bBusy = false;
		private volatile tagREADYSTATE eReadyState = tagREADYSTATE.READYSTATE_UNINITIALIZED;
		private bool bVisible = false;
		private bool bQuit = false;

		// Each load gets the next number; a load that finishes after a newer one started, or
		// after Stop, is dropped.
		private int iLoad = 0;
		private CancellationTokenSource LoadCancel = new CancellationTokenSource();

		public InternetExplorerClass()
		{
			Context = BrowsingContext.New(Configuration.Default.WithJs().With(new NavigationHandler(this)));
		}

		public object Document
		{
			get { return ShownDocument == null ? null : new HTMLDocumentClass(ShownDocument); }
		}

		public bool Busy
		{
			get { return bBusy; }
		}

		public tagREADYSTATE ReadyState
		{
			get { return eReadyState; }
		}

		public int HWND
		{
			get { return iHandle; }
		}

		public bool Visible
		{
			get { return bVisible; }
			set { bVisible = value; }
		}

		public string LocationURL
		{
			get { return ShownDocument == null ? "" : ShownDocument.Url; }
		}

		public string LocationName
		{
			get
			{
				IDocument Shown = ShownDocument;
				if (Shown == null)
					return "";
				return String.IsNullOrEmpty(Shown.Title) ? Shown.Url : Shown.Title;
			}
		}

		public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			Open(new Url(URL.ToString()));
		}

		public void Refresh()
		{
			if (ShownDocument != null)
				Navigate(new DocumentRequest(new Url(ShownDocument.Url)), iHistoryIndex);
		}

		public void GoBack()
		{
			if (iHistoryIndex > 0)
				Navigate(new DocumentRequest(new Url(History[iHistoryIndex - 1])), iHistoryIndex - 1);
		}

		public void GoForward()
		{
			if (iHistoryIndex < History.Count - 1)
				Navigate(new DocumentRequest(new Url(History[iHistoryIndex + 1])), iHistoryIndex + 1);
		}

		public void Stop()
		{
			lock (History)
			{
				iLoad++;
				LoadCancel.Cancel();
				eReadyState = tagREADYSTATE.READYSTATE_COMPLETE;
				bBusy = false;
			}
		}

		//
		// A window that has quit is gone, so quitting it again fails as a call to a COM server
		// that has ended does
		//
		public void Quit()
		{
			if (bQuit)
				throw new COMException("The browser window has quit");
			bQuit = true;
			Stop();
			Client.Dispose();
		}

		internal Task<IDocument> Open(Url Address)
		{
			return Navigate(new DocumentRequest(Address), -1);
		}

		//
		// Gives the window that shows a document, or null
		//
		internal static InternetExplorerClass FromDocument(IDocument Shown)
		{
			NavigationHandler Handler = Shown.Context.GetService<NavigationHandler>();
			return Handler == null ? null : Handler.Browser;
		}

		//
		// Starts a load and returns at once; the window is busy until the page is shown. A load
		// into history slot iHistoryTarget moves there, -1 adds the page after the current one.
		//
		private Task<IDocument> Navigate(DocumentRequest Request, int iHistoryTarget)
		{
			int iThisLoad;
			CancellationToken Token;
			lock (History)
			{
				LoadCancel.Cancel();
				LoadCancel = new CancellationTokenSource();
				Token = LoadCancel.Token;
				iThisLoad = ++iLoad;
				eReadyState = tagREADYSTATE.READYSTATE_LOADING;
				bBusy = true;
			}
			return Task.Run(() => Load(Request, iThisLoad, iHistoryTarget, Token));
		}

		private async Task<IDocument> Load(DocumentRequest Request, int iThisLoad, int iHistoryTarget, CancellationToken Token)
		{
			IDocument NewDocument = null;
			try
			{
				string sAddress = Request.Target.Href;
				string sContentType = null;
				int iStatus = 200;
				byte[] Content;
				if (Request.Target.Scheme == "file")
					Content = await File.ReadAllBytesAsync(new Uri(sAddress).LocalPath, Token);
				else
				{
					HttpRequestMessage Message = new HttpRequestMessage(new System.Net.Http.HttpMethod(Request.Method.ToString().ToUpperInvariant()), sAddress);
					if (Request.Body != null && Request.Method == AngleSharp.Io.HttpMethod.Post)
					{
						Message.Content = new StreamContent(Request.Body);
						Message.Content.Headers.TryAddWithoutValidation("Content-Type", Request.MimeType);
					}
					HttpResponseMessage Response = await Client.SendAsync(Message, Token);
					Content = await Response.Content.ReadAsByteArrayAsync(Token);
					sAddress = Response.RequestMessage.RequestUri.AbsoluteUri;
					sContentType = Response.Content.Headers.ContentType == null ? null : Response.Content.Headers.ContentType.ToString();
					iStatus = (int)Response.StatusCode;
				}
				NewDocument = await Context.OpenAsync(Response =>
				{
					Response.Content(new MemoryStream(Content)).Address(sAddress).Status(iStatus);
					if (sContentType != null)
						Response.Header(HeaderNames.ContentType, sContentType);
				}, Token);
			}
			catch (Exception)
			{
				// A page that cannot be had leaves the shown page in place
			}

			lock (History)
			{
				if (iThisLoad == iLoad)
				{
					if (NewDocument != null)
					{
						if (iHistoryTarget < 0)
						{
							History.RemoveRange(iHistoryIndex + 1, History.Count - iHistoryIndex - 1);
							History.Add(NewDocument.Url);
							iHistoryTarget = History.Count - 1;
						}
						iHistoryIndex = iHistoryTarget;
						ShownDocument = NewDocument;
					}
					eReadyState = tagREADYSTATE.READYSTATE_COMPLETE;
					bBusy = false;
				}
			}
			return NewDocument;
		}

		//
		// AngleSharp hands every navigation of the page here: clicked links, submitted forms and
		// scripts that submit or change the location
		//
		private class NavigationHandler : INavigationHandler
		{
			public readonly InternetExplorerClass Browser;

			public NavigationHandler(InternetExplorerClass Browser)
			{
				this.Browser = Browser;
			}

			public bool SupportsProtocol(string protocol)
			{
				return (protocol == "http") || (protocol == "https") || (protocol == "file");
			}

			public Task<IDocument> NavigateAsync(DocumentRequest request, CancellationToken token)
			{
				return Browser.Navigate(request, -1);
			}
		}
	}
}
