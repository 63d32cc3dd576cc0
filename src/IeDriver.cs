using System;
using System.IO;
using System.Xml;
using System.Collections;
using SHDocVw;
using mshtml;
using System.Net;

namespace TeltaTro
{
	/// <summary>
	/// Drives one Internet Explorer window through SHDocVw and MSHTML. Every lookup reads
	/// ieMain.Document at call time, so it sees whatever page is loaded then.
	/// </summary>
	public class IeDriver
	{
		//
		// Internal Constants
		//
		private const string IED_LOG_MESSAGE = "IedMessage";
		private const string IED_ACTIVITY_FILE = @"c:\norrimex\ecs\WebEcsActivity.ccs";
		private const string IED_ACTIVITY_MESSAGE = "ActMessage";
		private InternetExplorer ieMain = null;
		public XmlTextWriter IedXmlCaptureWriter = null;

		private bool bWaitTimerCanceled = false;
		// The wait timers write from thread-pool threads, and all drivers share the activity file
		private static readonly object ActivityFileLock = new object();

		public IeDriver()
		{
			// Each driver starts its own Internet Explorer automation instance, which stays hidden
			// until MakeVisible(true).
			ieMain = new InternetExplorerClass();
		}

		~IeDriver()
		{
			// Also closes the browser when the driver is finalized. A browser that has already
			// quit or been closed fails the call; that failure is let go here, where it would end
			// the process.
			try
			{
				ieMain.Quit();
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}

		public void InitializeCaptureLog(XmlTextWriter XmlCaptureWriter)
		{
			IedXmlCaptureWriter = XmlCaptureWriter;
		}

		public void WriteCaptureLogMessage(string szLogMessage, int iMode)
		{
			// InitializeCaptureLog must be called before any method that logs, because the writer
			// is dereferenced here.
			string sTimestamp = "[" + DateTime.Now.ToLongTimeString() + "] ";
			lock (IedXmlCaptureWriter)
			{
				IedXmlCaptureWriter.WriteElementString(IED_LOG_MESSAGE, sTimestamp + szLogMessage);
				// Flushed after each entry so the log on disk is complete up to the last step.
				IedXmlCaptureWriter.Flush();
			}
		}

		public void WriteActivityFile(string szMessage)
		{
			// Writes only when the file is absent. An existing file is left untouched, so its
			// first message stays until the file is removed.
			lock (ActivityFileLock)
			{
				if (!File.Exists(IED_ACTIVITY_FILE))
				{
					XmlTextWriter XmlActivityWriter = new XmlTextWriter(IED_ACTIVITY_FILE, null);
					XmlActivityWriter.Formatting = Formatting.Indented;

					XmlActivityWriter.WriteElementString(IED_ACTIVITY_MESSAGE, szMessage);

					XmlActivityWriter.Close();
				}
			}
		}

		public int GetIeHandle()
		{
			return ieMain.HWND;
		}

		public void Quit()
		{
			ieMain.Quit();
		}

		public void Stop()
		{
			ieMain.Stop();
		}

		public bool Refresh(bool bWait)
		{
			// Without waiting, the result is always true.
			bool bisLoaded = true;
			ieMain.Refresh();
			if (bWait == true)
				bisLoaded = WaitForPage();
			return bisLoaded;
		}

		public bool GoBack(bool bWait)
		{
			bool bisLoaded = true;
			ieMain.GoBack();
			if (bWait == true)
				bisLoaded = WaitForPage();
			return bisLoaded;
		}

		public bool GoForward(bool bWait)
		{
			bool bisLoaded = true;
			ieMain.GoForward();
			if (bWait == true)
				bisLoaded = WaitForPage();
			return bisLoaded;
		}

		public string GetLocationUrl()
		{
			return ieMain.LocationURL;
		}

		public string GetLocationName()
		{
			return ieMain.LocationName;
		}

		public void MakeVisible(bool Visible)
		{
			ieMain.Visible = Visible;
		}

		/// <summary>
		/// Bit flags that can be combined with OR. Navigation here passes 0.
		/// </summary>
		public enum BrowserNavConstants
		{
			navOpenInNewWindow			= 0x1,
			navNoHistory				= 0x2,
			navNoReadFromCache			= 0x4,
			navNoWriteToCache			= 0x8,
			navAllowAutosearch			= 0x10,
			navBrowserBar				= 0x20,
			navHyperlink				= 0x40,
			navEnforceRestricted		= 0x80,
			navNewWindowsManaged		= 0x0100,
			navUntrustedForDownload		= 0x0200,
			navTrustedForActiveX		= 0x0400,
			navOpenInNewTab				= 0x0800,
			navOpenBackgroundTab		= 0x1000,
			navKeepWordWheelText		= 0x2000
		}

		public bool NavigateToUrl(string sUrl, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method NavigateToUrl() accessed", 0);
			bool bisLoaded = true;
			string sCurrentUrl = ""; 
			string sCurrentName = "";
			// Missing.Value leaves the target frame, post data and headers at their defaults.
			object oMissing = System.Reflection.Missing.Value;
			object URL = sUrl;
			// Flag 0 means none of the BrowserNavConstants bits: same window, normal history and
			// cache.
			object nav = (BrowserNavConstants)0;

			WriteCaptureLogMessage("Attempting to access URL '" + sUrl + "'", 0);
			ieMain.Navigate2(ref URL, ref nav, ref oMissing, ref oMissing, ref oMissing);
			if (bWait == true)
				bisLoaded = WaitForPage();

			// Without bWait the location is read right after Navigate2, so it can still be the
			// previous page's URL and the check below then fails.
			sCurrentUrl = GetLocationUrl();
			sCurrentName = GetLocationName();
			WriteCaptureLogMessage("Current location URL is '" + sCurrentUrl + "'", 0);
			WriteCaptureLogMessage("Current location name is '" + sCurrentName + "'", 0);
			if (bisLoaded == true)
			{
				if (sCurrentUrl.IndexOf(sUrl) >= 0)
					WriteCaptureLogMessage("URL Match", 0);
				else
				{
					WriteCaptureLogMessage("Could not retrieve proper URL", 0);
					bisLoaded = false;
				}
			}
			else
				WriteCaptureLogMessage("WaitForPage() timed out for NavigateToUrl()", 0);
			WriteCaptureLogMessage("IE Driver method NavigateToUrl() complete", 0);

			return bisLoaded;
		}

		/// <summary>
		/// Starts navigation and returns at once, with no wait and no URL check.
		/// </summary>
		public void NavigateToUrl(string sUrl)
		{
			WriteCaptureLogMessage("IE Driver method simple NavigateToUrl() accessed", 0);
			object URL = sUrl;
			object nav = (BrowserNavConstants)0;
			object oMissing = System.Reflection.Missing.Value;

			WriteCaptureLogMessage("Attempting to access URL '" + sUrl + "'", 0);
			ieMain.Navigate2(ref URL, ref nav, ref oMissing, ref oMissing, ref oMissing);
			WriteCaptureLogMessage("IE Driver method simple NavigateToUrl() complete", 0);
		}

		/// <summary>
		/// Has no cancel timer, so this returns only once IE reports READYSTATE_COMPLETE and not
		/// busy. The 5 second timer only logs progress.
		/// </summary>
		public void WaitForPageLoad()
		{
			WriteCaptureLogMessage("IE Driver method WaitForPageLoad() accessed", 0);

			// 5 second iteration - This method's purpose is to provide meaningful 
			// feedback until the page stops loading
			System.Timers.Timer tWaitTimer = new System.Timers.Timer();
			tWaitTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnWaitTimer);
			tWaitTimer.Interval = 5000; // Every 5 seconds
			tWaitTimer.Start();

			// The timer is stopped even when reading the browser fails, as it does once the
			// browser is closed.
			try
			{
				do
				{
				} while ((ieMain.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE) || ieMain.Busy);
			}
			finally
			{
				tWaitTimer.Stop();
			}

			WriteCaptureLogMessage("IE Driver method WaitForPageLoad() complete", 0);
		}

		/// <summary>
		/// Returns true when IE reports complete and not busy. Returns false if the one-shot 60
		/// second timer fires first. Both timers are stopped on either path.
		/// </summary>
		public bool WaitForPage()
		{
			WriteCaptureLogMessage("IE Driver method WaitForPage() accessed", 0);
			// A cancel timer that elapsed just as the last wait ended may have set the flag after
			// that wait returned.
			bWaitTimerCanceled = false;

			// 5 second iteration - This method's purpose is to provide meaningful feedback until the
			// page loads
			//
			System.Timers.Timer tWaitTimer = new System.Timers.Timer();
			tWaitTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnWaitTimer);
			tWaitTimer.Interval = 5000; // Every 5 seconds
			tWaitTimer.Start();

			//
			// 60 second iteration - This method's purpose is to cancel the wait operation if we
			// determine that the web site has some system error
			//
			System.Timers.Timer tCancel = new System.Timers.Timer();
			tCancel.Elapsed += new System.Timers.ElapsedEventHandler(this.OnCancelTimer);
			tCancel.Interval = 60000; // Every 60 seconds
			tCancel.AutoReset = false;		// Disable repeating after the first timer cycle
			tCancel.Start();

			// The 60 second timer sets bWaitTimerCanceled from a thread-pool thread. This loop
			// polls the flag, so a cancel is seen on the next check while IE is still busy. Both
			// timers are stopped even when reading the browser fails, as it does once the browser
			// is closed.
			try
			{
				while ((ieMain.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE) || ieMain.Busy)
				{
					if (bWaitTimerCanceled == true)
					{
						tWaitTimer.Stop();
						tCancel.Stop();
						// The flag is cleared before returning so the next call does not start out
						// canceled.
						bWaitTimerCanceled = false;

						WriteCaptureLogMessage("IE Driver method WaitForPage() canceled", 0);
						return false;
					}
				}
			}
			finally
			{
				tWaitTimer.Stop();
				tCancel.Stop();
			}

			WriteCaptureLogMessage("IE Driver method WaitForPage() complete", 0);
			return true;
		}

		/// <summary>
		/// Runs every 5 seconds on a thread-pool thread while a wait loop spins.
		/// </summary>
		private void OnWaitTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			WriteCaptureLogMessage("Waiting for page to load/refresh ...", 0);
			WriteActivityFile("Web page loading");
		}

		/// <summary>
		/// Fires once, because AutoReset is false, and makes WaitForPage return false.
		/// </summary>
		private void OnCancelTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			WriteCaptureLogMessage("Could not load the web page", 0);
			WriteActivityFile("Web page not loading, aborting wait operation");
			bWaitTimerCanceled = true;
		}

		public bool CheckAndWaitForPageRefresh(int iWaitTimeInSeconds)
		{
			WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() accessed", 0);
			//
			// Check for the refresh condition first
			//
			for (int i = 0; i < iWaitTimeInSeconds; i++)
			{
				// Polls once a second for iWaitTimeInSeconds checks, then makes one final check.
				// Example: 5 gives up to six checks over about 5 seconds. Zero or less gives only
				// the final check.
				if ((ieMain.ReadyState == tagREADYSTATE.READYSTATE_COMPLETE) && 
					(!ieMain.Busy))
				{
					WriteCaptureLogMessage("Refreshed, IE is ready", 0);
					WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() complete", 0);
					return true;
				}
				System.Threading.Thread.Sleep(1000); // Wait for 1 second to do the next check
			}

			//
			// Check again after the time out period expires
			//
			if ((ieMain.ReadyState == tagREADYSTATE.READYSTATE_COMPLETE) && 
				(!ieMain.Busy))
			{
				WriteCaptureLogMessage("Stationary, IE is ready", 0);
				WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() complete", 0);
				return true;
			}
			else
			{
				WriteCaptureLogMessage("Time out waiting for refresh (wait time: " + iWaitTimeInSeconds + " seconds)", 0);
				WriteCaptureLogMessage("IE Driver method CheckAndWaitForPageRefresh() complete", 0);
				return false;
			}
		}

		private HTMLInputElement GetElement(string ElementName)
		{
			WriteCaptureLogMessage("IE Driver method GetElement() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Return the element from the document based on the name
			//
			WriteCaptureLogMessage("IE Driver method GetElement() complete", 0);
			// item(name, 0) returns the first element whose name or id matches. "as" yields null
			// when that element is not an input, and callers then dereference it.
			return doc.all.item(ElementName, 0) as HTMLInputElement;
		}

		public void SetElement(string ElementName, string Value)
		{
			WriteCaptureLogMessage("IE Driver method SetElement() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Get the element from the document based on the name
			//
			IHTMLInputElement ValueElement = doc.all.item(ElementName, 0) as IHTMLInputElement;
			ValueElement.value = Value;
			WriteCaptureLogMessage("IE Driver method SetElement() complete", 0);
		}

		public IHTMLElement GetElementById(string ElementId)
		{
			WriteCaptureLogMessage("IE Driver method GetElementById() accessed", 0);
			//
			// Get the current HTML document
			//
			HTMLDocument doc = ieMain.Document as HTMLDocument;

			//
			// Retry for up to ten seconds to retrieve the element that we want to retrieve
			//
			IHTMLElement find = doc.getElementById(ElementId);
			// Up to 10 retries one second apart, so a missing element costs about 10 seconds and
			// then returns null.
			for (int i = 0; (find == null) && (i < 10); i++)
			{
				System.Threading.Thread.Sleep(1000);	// Sleep 1 second
				find = doc.getElementById(ElementId);
			}

			WriteCaptureLogMessage("IE Driver method GetElementById() complete", 0);
			return find;
		}

		public void ClickElementById(string ElementId)
		{
			WriteCaptureLogMessage("IE Driver method ClickElementById() accessed", 0);
			IHTMLElement anElement = GetElementById(ElementId);
			// A null result from GetElementById makes this throw.
			anElement.click();
			WriteCaptureLogMessage("IE Driver method ClickElementById() complete", 0);
		}

		private IHTMLElement GetElementByValueOnce(string TagName, string ElementValue)
		{
			//
			// Get the current HTML document
			//
			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() accessed", 0);
			HTMLDocument doc = ieMain.Document as HTMLDocument;

			//
			// Retrieve all the tag elements that we want to search
			//
			IHTMLElementCollection collection = doc.getElementsByTagName(TagName);

			foreach (IHTMLElement element in collection)
			{
				// An exact, case-sensitive comparison of outerText.
				if (element.outerText == ElementValue)
				{
					WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);
					return element;
				}
			}

			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);

			//
			// Return null if we can't find it
			//
			return null;
		}

		protected IHTMLElement GetElementByValue(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method GetElementByValue() accessed", 0);
			int i = 0;

			//
			// Retry for up to ten seconds to retrieve the element that we want to retrieve
			//
			IHTMLElement element = GetElementByValueOnce(TagName, ElementValue);
			// One first attempt, then up to 10 retries, each after a 1 second sleep: 11 lookups at
			// most.
			for (; (element == null) && (i < 10); element = GetElementByValueOnce(TagName, ElementValue), i++)
				System.Threading.Thread.Sleep(1000);	// Sleep 1 second

			WriteCaptureLogMessage("IE Driver method GetElementByValue() complete", 0);

			return element;
		}

		private HTMLInputElement GetInputElementByValueOnce(string TagName, string ElementValue)
		{
			//
			// Get the current HTML document
			//
			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() accessed", 0);
			HTMLDocument doc = ieMain.Document as HTMLDocument;

			//
			// Retrieve all the tag elements that we want to search
			//
			IHTMLElementCollection collection = doc.getElementsByTagName(TagName);

			// Every item is cast to HTMLInputElement, so TagName must select only input elements
			// or the loop throws InvalidCastException.
			foreach (HTMLInputElement element in collection)
			{
				if (element.outerText == ElementValue)
				{
					WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);
					return element;
				}
			}

			WriteCaptureLogMessage("IE Driver method GetElementByValueOnce() complete", 0);

			//
			// Return null if we can't find it
			//
			return null;
		}

		protected HTMLInputElement GetInputElementByValue(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method GetElementByValue() accessed", 0);
			int i = 0;

			//
			// Retry for up to ten seconds to retrieve the element that we want to retrieve
			//
			HTMLInputElement element = GetInputElementByValueOnce(TagName, ElementValue);
			for (; (element == null) && (i < 10); element = GetInputElementByValueOnce(TagName, ElementValue), i++)
				System.Threading.Thread.Sleep(1000);	// Sleep 1 second

			WriteCaptureLogMessage("IE Driver method GetElementByValue() complete", 0);

			return element;
		}

		public void ClickElementByValue(string TagName, string ElementValue)
		{
			WriteCaptureLogMessage("IE Driver method ClickElementByValue() accessed", 0);
			IHTMLElement anElement = GetElementByValue(TagName, ElementValue);
			anElement.click();
			WriteCaptureLogMessage("IE Driver method ClickElementByValue() complete", 0);
		}

		public string EditboxGet(string EditboxName)
		{
			WriteCaptureLogMessage("IE Driver method EditboxGet() accessed", 0);
			HTMLInputElement tbElement = GetElement(EditboxName);
			WriteCaptureLogMessage("Retrieved value '" + tbElement.value + "' from edit box '" + EditboxName + "'", 0);

			WriteCaptureLogMessage("IE Driver method EditboxGet() complete", 0);
			return tbElement.value;
		}

		public void EditboxSet(string EditboxName, string Value)
		{
			WriteCaptureLogMessage("IE Driver method EditboxSet() accessed", 0);
			HTMLInputElement tbElement = GetElement(EditboxName);

			WriteCaptureLogMessage("Setting focus on edit box '" + EditboxName + "'", 0);
			// Focus is set before the value is assigned, so focus handlers on the page run first.
			tbElement.focus();
			WriteCaptureLogMessage("Setting value on edit box '" + EditboxName + "'", 0);
			tbElement.value = Value;
			WriteCaptureLogMessage("IE Driver method EditboxSet() complete", 0);
		}

		public void EditboxClick(string EditboxName)
		{
			WriteCaptureLogMessage("IE Driver method EditboxClick() accessed", 0);
			HTMLInputElement tbElement = GetElement(EditboxName);
			WriteCaptureLogMessage("Clicking edit box '" + EditboxName + "'", 0);
			tbElement.click();
			WriteCaptureLogMessage("IE Driver method EditboxClick() complete", 0);
		}

		public void EditboxClickAndSet(string EditboxName, string Value)
		{
			WriteCaptureLogMessage("IE Driver method EditboxClickAndSet() accessed", 0);
			HTMLInputElement tbElement = GetElement(EditboxName);

			WriteCaptureLogMessage("Clicking edit box '" + EditboxName + "'", 0);
			tbElement.click();
			WriteCaptureLogMessage("Setting value on edit box '" + EditboxName + "'", 0);
			tbElement.value = Value;
			WriteCaptureLogMessage("IE Driver method EditboxClickAndSet() complete", 0);
		}

		public bool ClickButton(string sButtonName, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ButtonClick() accessed", 0);
			//
			// Get the Button submit element
			//
			
			HTMLInputElement btn = GetElement(sButtonName);
			// The URL is captured before the click so that a timeout can tell whether navigation
			// had started.
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Click on the button
			//
			WriteCaptureLogMessage("Clicking setting active button '" + sButtonName + "'", 0);
			btn.setActive();
			WriteCaptureLogMessage("Clearing attributes for button '" + sButtonName + "'", 0);
			// The click comes after setActive and clearAttributes, so it is sent to the button as
			// it is after its attributes are cleared.
			btn.clearAttributes();
			WriteCaptureLogMessage("Clicking on button '" + sButtonName + "'", 0);
			btn.click();


			//
			// Check if we want to wait or not
			//
			if (bWait)
			{
				// Recovery after a timed-out wait: if the URL already changed, stop and refresh
				// the new page. Otherwise click again once. A second failed wait returns false.
				if (WaitForPage() == false)
				{
					WriteCaptureLogMessage("WaitForPage() timed out for ClickButton()", 0);
					//
					// WaitForPage timed out, so determine what needs to be done next
					// First check if the URL changed. If it changed, refresh the page
					//
					sCurrentUrl = GetLocationUrl();
					WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
					if (!sCurrentUrl.Equals(sOriginalUrl))
					{
						WriteCaptureLogMessage("Attempting to refresh page", 0);
						//
						// Some sites need the wait for page stopped first
						//
						Stop();
						if (Refresh(true) == true)
							WriteCaptureLogMessage("Refresh successful", 0);
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
					else
					{
						WriteCaptureLogMessage("Attempting to re-click button", 0);
						btn.click();
						if (WaitForPage() == true)
							WriteCaptureLogMessage("Page loaded successfully", 0);
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}

				}
				// A fixed 2 second pause follows every waited click, including a successful one.
				System.Threading.Thread.Sleep(2000);
			}
				


			WriteCaptureLogMessage("IE Driver method ClickButton() complete", 0);
			return true;
		}

		public bool ClickButtonWithValue(string ButtonName, string ButtonValue, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ButtonClick() accessed", 0);
			//
			// Get the Button submit element
			//
			
			HTMLInputElement btn = GetInputElementByValue(ButtonName, ButtonValue);
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Click on the button
			//
			WriteCaptureLogMessage("Clicking setting active button '" + ButtonName + "'", 0);
			btn.setActive();
			WriteCaptureLogMessage("Clearing attributes for button '" + ButtonName + "'", 0);
			btn.clearAttributes();
			WriteCaptureLogMessage("Clicking on button '" + ButtonName + "'", 0);
			btn.click();


			//
			// Check if we want to wait or not
			//
			if (bWait)
			{
				if (WaitForPage() == false)
				{
					WriteCaptureLogMessage("WaitForPage() timed out for ClickButtonWithValue()", 0);
					//
					// WaitForPage timed out, so determine what needs to be done next
					// First check if the URL changed. If it changed, refresh the page
					//
					sCurrentUrl = GetLocationUrl();
					WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
					if (!sCurrentUrl.Equals(sOriginalUrl))
					{
						WriteCaptureLogMessage("Attempting to refresh page", 0);
						//
						// Some sites need the wait for page stopped first
						//
						Stop();
						if (Refresh(true) == true)
							WriteCaptureLogMessage("Refresh successful", 0);
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
					else
					{
						WriteCaptureLogMessage("Attempting to re-click button", 0);
						btn.click();
						if (WaitForPage() == true)
							WriteCaptureLogMessage("Page loaded successfully", 0);
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}

				}
				System.Threading.Thread.Sleep(2000);
			}
				


			WriteCaptureLogMessage("IE Driver method ClickButtonWithValue() complete", 0);
			return true;
		}

		public bool ClickLink(string sLinkName, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ClickLink() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Search for the link we want to click
			//
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string sLinkHtml = element.outerHTML;
					// Matches anywhere in the anchor's outerHTML, ignoring case, so href,
					// attributes and link text all count. The first anchor in document order wins.
					if (sLinkHtml.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0)
					{
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						//
						// Wait to let the page finish rendering
						//
						System.Threading.Thread.Sleep(3000);
						// The 3 second pause above comes before every click, whether or not bWait
						// is set.
						element.click();
						//
						// Check if we want to wait or not
						//
						if (bWait)
						{
							if (WaitForPage() == false)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLink()", 0);
								//
								// WaitForPage timed out, so determine what needs to be done next
								// First check if the URL changed. If it changed, refresh the page
								//
								sCurrentUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
								if (!sCurrentUrl.Equals(sOriginalUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									//
									// Some sites need the wait for page stopped first
									//
									Stop();
									if (Refresh(true) == true)
										WriteCaptureLogMessage("Refresh successful", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage() == true)
										WriteCaptureLogMessage("Page loaded successfully", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLink() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLink() complete", 0);
			//
			// Return link was not found
			//
			return false;
		}

		public bool ClickExactLink(string LinkName, bool Wait)
		{
			WriteCaptureLogMessage("IE Driver method ClickExactLink() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the link we want to click
			//
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string LinkString = element.innerHTML;
					// An exact, case-sensitive match on innerHTML, so markup inside the anchor
					// must match too.
					if (LinkString.Equals(LinkName))
					{
						//
						// Wait to let the page finish rendering
						//
						System.Threading.Thread.Sleep(3000);
						element.click();
						if (Wait)
						{
							// The WaitForPage result is not checked, so true means the link was
							// clicked, not that the page loaded.
							WaitForPage();
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("Exact link '" + LinkName + "' has been found and clicked", 0);
						WriteCaptureLogMessage("IE Driver method ClickExactLink() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Exact link '" + LinkName + "' could not be found", 0);
			WriteCaptureLogMessage("IE Driver method ClickExactLink() complete", 0);
			//
			// Return link was not found
			//
			return false;
		}

		//
		// Click Icon Button Links.
		//
		// Functionality: 
		// 1) The TargetName field will indicate the name of the section inside of which the Icon
		//    button that you are searching for will be located.
		// 2) The ButtonName is the alt name of the button that you are trying to click.
		// 3) Once the link is found, the method will click it, wait for the page to load and exit.
		//
		public bool ClickIconButtonLink(string TargetName, string ButtonName, bool Wait)
		{
			WriteCaptureLogMessage("IE Driver method ClickIconButtonLink() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the link we want to click
			//
			bool InTargetName = false;
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string LinkString = element.innerHTML;
					// Once an anchor's innerHTML equals TargetName, InTargetName stays true for
					// every later anchor. The target anchor itself can also match.
					if (LinkString.Equals(TargetName))
						InTargetName = true;
					string ButtonLink = element.outerHTML;
					// IndexOf must be above 0. outerHTML starts with "<A", so any real occurrence
					// qualifies, but an empty ButtonName gives 0 and never matches.
					if ((InTargetName) && (ButtonLink.ToUpper().IndexOf(ButtonName.ToUpper()) > 0))
					{
						WriteCaptureLogMessage("Clicking button icon link name '" + element.outerHTML + "'", 0);
						element.click();
						if (Wait)
						{
							WaitForPage();
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickIconButtonLink() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Icon Button Link not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickIconButtonLink() complete", 0);
			//
			// Return link was not found
			//
			return false;
		}

		public bool ClickLinkWithFilter(string sLinkName, string sFilter, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilter() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Search for the link we want to click
			//
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' that contain the filter '" + sFilter + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string sLinkHtml = element.outerHTML;
					// Both the name and the filter must appear in outerHTML, ignoring case. The
					// first such anchor is clicked.
					if ((sLinkHtml.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && (sLinkHtml.ToUpper().IndexOf(sFilter.ToUpper()) >= 0))
					{
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						//
						// Wait to let the page finish rendering
						//
						System.Threading.Thread.Sleep(3000);
						element.click();
						//
						// Check if we want to wait or not
						//
						if (bWait)
						{
							if (WaitForPage() == false)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithFilter()", 0);
								//
								// WaitForPage timed out, so determine what needs to be done next
								// First check if the URL changed. If it changed, refresh the page
								//
								sCurrentUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
								if (!sCurrentUrl.Equals(sOriginalUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									//
									// Some sites need the wait for page stopped first
									//
									Stop();
									if (Refresh(true) == true)
										WriteCaptureLogMessage("Refresh successful", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage() == true)
										WriteCaptureLogMessage("Page loaded successfully", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithFilter() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilter() complete", 0);
			//
			// Return link was not found
			//
			return false;
		}

		public bool ClickLinkWithoutFilter(string sLinkName, string sFilter, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilter() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Search for the link we want to click
			//
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' while ignoring links with filter '" + sFilter + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string sLinkHtml = element.outerHTML;
					// Links whose outerHTML contains the filter are skipped. An empty filter gives
					// IndexOf 0, which excludes every link, so the method returns false.
					if ((sLinkHtml.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && (sLinkHtml.ToUpper().IndexOf(sFilter.ToUpper()) < 0))
					{
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						//
						// Wait to let the page finish rendering
						//
						System.Threading.Thread.Sleep(3000);
						element.click();
						//
						// Check if we want to wait or not
						//
						if (bWait)
						{
							if (WaitForPage() == false)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithoutFilter()", 0);
								//
								// WaitForPage timed out, so determine what needs to be done next
								// First check if the URL changed. If it changed, refresh the page
								//
								sCurrentUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
								if (!sCurrentUrl.Equals(sOriginalUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									//
									// Some sites need the wait for page stopped first
									//
									Stop();
									if (Refresh(true) == true)
										WriteCaptureLogMessage("Refresh successful", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage() == true)
										WriteCaptureLogMessage("Page loaded successfully", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilter() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilter() complete", 0);
			//
			// Return link was not found
			//
			return false;
		}

		public bool ClickLinkWithFilters(string sLinkName, string sFilter1, string sFilter2, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilters() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Search for the link we want to click
			//
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' that contain the filters '" + sFilter1 + "' or '" + sFilter2 + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string sLinkHtml = element.outerHTML;
					// The name must appear, plus at least one of the two filters.
					if ((sLinkHtml.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && ((sLinkHtml.ToUpper().IndexOf(sFilter1.ToUpper()) >= 0) || (sLinkHtml.ToUpper().IndexOf(sFilter2.ToUpper()) >= 0)))
					{
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						//
						// Wait to let the page finish rendering
						//
						System.Threading.Thread.Sleep(3000);
						element.click();
						//
						// Check if we want to wait or not
						//
						if (bWait)
						{
							if (WaitForPage() == false)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithFilters()", 0);
								//
								// WaitForPage timed out, so determine what needs to be done next
								// First check if the URL changed. If it changed, refresh the page
								//
								sCurrentUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
								if (!sCurrentUrl.Equals(sOriginalUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									//
									// Some sites need the wait for page stopped first
									//
									Stop();
									if (Refresh(true) == true)
										WriteCaptureLogMessage("Refresh successful", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage() == true)
										WriteCaptureLogMessage("Page loaded successfully", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithFilters() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithFilters() complete", 0);
			//
			// Return link was not found
			//
			return false;
		}

		public bool ClickLinkWithoutFilters(string sLinkName, string sFilter1, string sFilter2, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilters() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Search for the link we want to click
			//
			WriteCaptureLogMessage("Searching for link '" + sLinkName + "' while ignoring links with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				if (element.tagName.ToUpper().Equals("A"))
				{
					string sLinkHtml = element.outerHTML;
					// The name must appear and neither filter may appear.
					if ((sLinkHtml.ToUpper().IndexOf(sLinkName.ToUpper()) >= 0) && (sLinkHtml.ToUpper().IndexOf(sFilter1.ToUpper()) < 0) && (sLinkHtml.ToUpper().IndexOf(sFilter2.ToUpper()) < 0))
					{
						WriteCaptureLogMessage("Link found, clicking link '" + sLinkName + "'", 0);
						//
						// Wait to let the page finish rendering
						//
						System.Threading.Thread.Sleep(3000);
						element.click();
						//
						// Check if we want to wait or not
						//
						if (bWait)
						{
							if (WaitForPage() == false)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickLinkWithoutFilters()", 0);
								//
								// WaitForPage timed out, so determine what needs to be done next
								// First check if the URL changed. If it changed, refresh the page
								//
								sCurrentUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
								if (!sCurrentUrl.Equals(sOriginalUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									//
									// Some sites need the wait for page stopped first
									//
									Stop();
									if (Refresh(true) == true)
										WriteCaptureLogMessage("Refresh successful", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								else
								{
									WriteCaptureLogMessage("Attempting to re-click link", 0);
									element.click();
									if (WaitForPage() == true)
										WriteCaptureLogMessage("Page loaded successfully", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							System.Threading.Thread.Sleep(2000);
						}
						WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilters() complete", 0);
						//
						// Return link was found and clicked
						//
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Link '" + sLinkName + "' not found", 0);
			WriteCaptureLogMessage("IE Driver method ClickLinkWithoutFilters() complete", 0);
			//
			// Return link was not found
			//
			return false;

		}

		public void CreateTextFileFromDocument(string FilePathName)
		{
			WriteCaptureLogMessage("IE Driver method CreateTextFileFromDocument() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Write text file from the full document
			//
			StreamWriter sw= new StreamWriter(FilePathName);
			// StreamWriter(path) overwrites an existing file. Only the body's text is written. The
			// file is closed even when the body cannot be read.
			try
			{
				sw.Write(doc.body.innerText);
			}
			finally
			{
				sw.Close();
			}
			WriteCaptureLogMessage("IE Driver method CreateTextFileFromDocument() complete", 0);
		}

		public void CreateHtmlFileFromDocument(string FilePathName)
		{
			WriteCaptureLogMessage("IE Driver method CreateHtmlFileFromDocument() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Write HTML file from the full document
			//
			StreamWriter sw = new StreamWriter(FilePathName);
			// Only the body's innerHTML is written, so the head and the BODY tag itself are left
			// out. The file is closed even when the body cannot be read.
			try
			{
				sw.Write(doc.body.innerHTML);
			}
			finally
			{
				sw.Close();
			}
			WriteCaptureLogMessage("IE Driver method CreateHtmlFileFromDocument() complete", 0);
		}

		public bool SetDropBoxSelectedValue(string DropBoxName, string SelectedValue, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() accessed", 0);
			int iRetries = -1;
			bool bDropBoxFound = false;
			// iRetries never changes, so this loop ends only through a return. Each pass rescans
			// doc.all. A selected option that does not match is replaced by empty text, so it is
			// no longer an OPTION on the next pass.
			while (iRetries == -1)
			{
				//
				// Get the current HTML document
				//
				IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
				IHTMLElementCollection collection = doc.all;
				// A candidate is an OPTION whose outerHTML holds " SELECTED" and whose parent's
				// outerHTML contains the box name as a substring, case-insensitive. A box named
				// "State" therefore also matches a box named "StateCode". The first candidate in
				// document order is tested.
				bDropBoxFound = false;

				//
				// Search for the selected option of the drop box
				//
				foreach (IHTMLElement element in collection)
				{
					//
					// Added the check for "SELECTED" for drop boxes
					//
					if ((element.tagName.ToUpper().Equals("OPTION")) && (element.outerHTML.ToUpper().IndexOf(" SELECTED") > 0) && (element.parentElement.outerHTML.ToUpper().IndexOf(DropBoxName.ToUpper()) > 0))
					{
						// The selection is only checked, never changed. The result says whether
						// the selected option's trimmed text starts with SelectedValue, ignoring
						// case. Example: " ca " against "California" compares "CALIFORNIA" with
						// "CA" and matches.
						bDropBoxFound = true;
						//
						// Only valid to check provided selection exists
						// Comment-out invalid selection and instead blank the text
						//
						if (element.innerText.Trim().ToUpper().StartsWith(SelectedValue.Trim().ToUpper()))
						{
							WriteCaptureLogMessage("Found option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
							WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
							return true;
						}
						else
						{
							// A selected option with blank text ends the scan as "not found", so
							// the method returns false instead of blanking it.
							if (element.innerText.Trim().Length == 0)
							{
								bDropBoxFound = false;
								break;
							}
							else
								element.outerText = "";
						}
					}
				}

				if (!bDropBoxFound)
				{
					WriteCaptureLogMessage("Could not find option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
					Console.WriteLine("Unable to set drop box value. Possible causes: Drop box " + DropBoxName + " not found or " + SelectedValue + " is an invalid selection in the drop box");
					WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
					return false;
				}
			}

			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
			return false;
		}

		//
		// This method returns innerHTML where the option=SELECTED
		//
		public string SetDropBoxReturnValue(string DropBoxName, string SelectedValue, bool bWait)
		{
			// Same matching as SetDropBoxSelectedValue, but returns the matched option's
			// innerHTML, or an empty string when nothing matches.
			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() accessed", 0);
			int iRetries = -1;
			bool bDropBoxFound = false;
			while (iRetries == -1)
			{
				//
				// Get the current HTML document
				//
				IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
				IHTMLElementCollection collection = doc.all;
				bDropBoxFound = false;

				//
				// Search for the selected option of the drop box
				//
				foreach (IHTMLElement element in collection)
				{
					//
					// Added the check for "SELECTED" for drop boxes
					//
					if ((element.tagName.ToUpper().Equals("OPTION")) && (element.outerHTML.ToUpper().IndexOf(" SELECTED") > 0) && (element.parentElement.outerHTML.ToUpper().IndexOf(DropBoxName.ToUpper()) > 0))
					{
						bDropBoxFound = true;
						//
						// Only valid to check provided selection exists
						// Comment-out invalid selection and instead blank the text
						//
						if (element.innerText.Trim().ToUpper().StartsWith(SelectedValue.Trim().ToUpper()))
						{
							WriteCaptureLogMessage("Found option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
							WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
							return element.innerHTML;
						}
						else
						{
							if (element.innerText.Trim().Length == 0)
							{
								bDropBoxFound = false;
								break;
							}
							else
								element.outerText = "";
						}
					}
				}

				if (!bDropBoxFound)
				{
					WriteCaptureLogMessage("Could not find option '" + SelectedValue + "' for drop box '" + DropBoxName + "'", 0);
					Console.WriteLine("Unable to set drop box value. Possible causes: Drop box " + DropBoxName + " not found or " + SelectedValue + " is an invalid selection in the drop box");
					WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
					return "";
				}
			}

			WriteCaptureLogMessage("IE Driver method SetDropBoxSelectedValue() complete", 0);
			return "";
		}

		public string SetDropBoxWithFilter(string sDropBoxName, string sSelectedValue, string sFilter, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() accessed", 0);
			int iRetries = -1;
			bool bDropBoxFound = false;
			while (iRetries == -1)
			{
				//
				// Get the current HTML document
				//
				IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
				IHTMLElementCollection collection = doc.all;
				bDropBoxFound = false;

				//
				// Search for the selected option of the drop box
				//
				foreach (IHTMLElement element in collection)
				{
					//
					// Added the check for "SELECTED" for drop boxes
					//
					if ((element.tagName.ToUpper().Equals("OPTION")) && (element.outerHTML.ToUpper().IndexOf(" SELECTED") > 0) && (element.parentElement.outerHTML.ToUpper().IndexOf(sDropBoxName.ToUpper()) > 0))
					{
						bDropBoxFound = true;
						WriteCaptureLogMessage("Found drop box '" + sDropBoxName + "'", 0);

						//
						// Only valid to check provided selection exists
						// Comment-out invalid selection and instead blank the text
						//
						if ((element.innerText.Trim().ToUpper().StartsWith(sSelectedValue.Trim().ToUpper())) &&
							(element.innerText.Trim().ToUpper().IndexOf(sFilter.Trim().ToUpper()) > 0))
						{
							// The filter must occur after the first character of the trimmed
							// option text, because IndexOf must be above 0. Example: value "CA",
							// filter "SAC" and text "CA - Sacramento" gives index 5, which
							// matches. A filter that starts the text does not match.
							WriteCaptureLogMessage("Found option '" + sSelectedValue + "' with filter '" + sFilter + "'", 0);
							WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() complete", 0);
							return element.innerHTML;
						}
						else
						{
							if (element.innerText.Trim().Length == 0)
							{
								bDropBoxFound = false;
								break;
							}
							else
								element.outerText = "";
						}
					}
				}

				// When the box was found but no option matched, the outer loop rescans instead of
				// returning. Only a pass that finds no candidate, or reaches a selected option with
				// blank text, ends the method with an empty string.
				if (bDropBoxFound)
				{
					WriteCaptureLogMessage("Could not find options '" + sSelectedValue + "', '" + sFilter + "'", 0);
				}
				else
				{
					WriteCaptureLogMessage("Could not find drop box '" + sDropBoxName + "'", 0);
					WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() complete", 0);
					return "";
				}
			}

			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilter() complete", 0);
			return "";
		}

		/// <summary>
		/// Like SetDropBoxWithFilter, but both filters must occur after the first character of the
		/// option text.
		/// </summary>
		public string SetDropBoxWithFilters(string sDropBoxName, string sSelectedValue, string sFilter1, string sFilter2, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilters() accessed", 0);
			int iRetries = -1;
			bool bDropBoxFound = false;
			while (iRetries == -1)
			{
				//
				// Get the current HTML document
				//
				IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
				IHTMLElementCollection collection = doc.all;
				bDropBoxFound = false;

				//
				// Search for the selected option of the drop box
				//
				foreach (IHTMLElement element in collection)
				{
					//
					// Added the check for "SELECTED" for drop boxes
					//
					if ((element.tagName.ToUpper().Equals("OPTION")) && (element.outerHTML.ToUpper().IndexOf(" SELECTED") > 0) && (element.parentElement.outerHTML.ToUpper().IndexOf(sDropBoxName.ToUpper()) > 0))
					{
						bDropBoxFound = true;
						WriteCaptureLogMessage("Found drop box '" + sDropBoxName + "'", 0);

						//
						// Only valid to check provided selection exists
						// Comment-out invalid selection and instead blank the text
						//
						if ((element.innerText.Trim().ToUpper().StartsWith(sSelectedValue.Trim().ToUpper())) &&
							(element.innerText.Trim().ToUpper().IndexOf(sFilter1.Trim().ToUpper()) > 0) &&
							(element.innerText.Trim().ToUpper().IndexOf(sFilter2.Trim().ToUpper()) > 0))
						{
							WriteCaptureLogMessage("Found option '" + sSelectedValue + "' with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);
							WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilters() complete", 0);
							return element.innerHTML;
						}
						else
						{
							if (element.innerText.Trim().Length == 0)
							{
								bDropBoxFound = false;
								break;
							}
							else
								element.outerText = "";
						}
					}
				}

				// The loop ends when a pass finds no selected option whose parent names the box, or
				// reaches a selected option with blank text. A match ends it earlier by returning
				// the option's innerHTML.
				if (!bDropBoxFound)
					break;
			}

			if (bDropBoxFound)
			{
				WriteCaptureLogMessage("Could not find options '" + sSelectedValue + "' with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);
			}
			else
				WriteCaptureLogMessage("Could not find options '" + sSelectedValue + "' with filters '" + sFilter1 + "' and '" + sFilter2 + "'", 0);

			WriteCaptureLogMessage("IE Driver method SetDropBoxWithFilters() complete", 0);
			return "";
		}

		public void FireEventForDropBox(string DropBoxName, string EventName, bool bWait)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Find the SelectElement with the name/id specified
			//
			HTMLSelectElement selectElement = doc.all.item(DropBoxName, 0) as HTMLSelectElement;
			// Nothing is fired unless the select's onchange property comes back as something other
			// than DBNull.
			if (((DispHTMLSelectElement)selectElement).onchange != System.DBNull.Value)
			{
				IHTMLDocument4 document = ((DispHTMLSelectElement)selectElement).document as IHTMLDocument4;
				object oEvent = null;
				object eventObj = document.CreateEventObject(ref oEvent);
				// The event object is fired on the select itself under EventName, so the select's
				// handler runs.
				((IHTMLElement3)selectElement).FireEvent(EventName, ref eventObj);

				if (bWait)
					WaitForPage();
			}
		}

		public void ExecuteJavaScript(string ScriptToExecute, bool bWait)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			// Uses the document's Script object as the window. ExecuteJavaScript2 reaches the same
			// window through parentWindow.
			IHTMLWindow2 window = doc.Script as IHTMLWindow2;
			window.execScript(ScriptToExecute, "javascript");
			if (bWait)
				WaitForPage();
		}

		public void ExecuteJavaScript2(string ScriptToExecute, bool bWait)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLWindow2 window = doc.parentWindow;
			window.execScript(ScriptToExecute, "javascript");
			if (bWait)
				WaitForPage();
		}

		public void ExecuteCommand(string CommandToExecute, bool bWait)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Invoke the command method
			//
			doc.execCommand(CommandToExecute, false, null);
			// execCommand runs with no UI and a null value argument.
			if (bWait)
				WaitForPage();
		}

		public void OpenUrl(string sUrlToOpen, bool bWait)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;

			//
			// Open a url for the document
			//
			doc.open(sUrlToOpen, null, null, null);
			if (bWait)
				WaitForPage();
		}

		public void CheckToClickCheckbox(string CheckName, bool Wait)
		{
			WriteCaptureLogMessage("IE Driver method CheckToClickCheckbox() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the check box we want to click
			//
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <INPUT> elements
				//
				if (element.tagName.Equals("INPUT"))
				{
					string ElementString = element.outerHTML;
					// A case-sensitive match after position 0 of outerHTML. Every matching INPUT
					// is clicked, not just the first, and each click toggles a check box.
					if (ElementString.IndexOf(CheckName) > 0)
					{
						WriteCaptureLogMessage("Found check box '" + ElementString + "', clicking it", 0);
						element.click();
						if (Wait)
						{
							WaitForPage();
							System.Threading.Thread.Sleep(2000);
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method CheckToClickCheckbox() complete", 0);
		}

		public bool CheckPageForError(string szError)
		{
			WriteCaptureLogMessage("IE Driver method CheckPageForError() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the error we want to check for
			//
			WriteCaptureLogMessage("Searching for error string '" + szError + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				// doc.all includes the HTML and BODY elements, whose innerText covers the whole
				// page, so the search covers all page text. Elements with null innerText are
				// skipped.
				string sInnerText = element.innerText;
				if (sInnerText != null)
				{
					if (sInnerText.ToUpper().IndexOf(szError.ToUpper()) >= 0)
					{
						WriteCaptureLogMessage("Found error string '" + szError + "'", 0);
						WriteCaptureLogMessage("IE Driver method CheckPageForError() complete", 0);
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Error string '" + szError + "' was not found", 0);
			WriteCaptureLogMessage("IE Driver method CheckPageForError() complete", 0);
			return false;
		}

		public bool CheckPageForMessage(string szMessage)
		{
			WriteCaptureLogMessage("IE Driver method CheckPageForMessage() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the message we want to check for
			//
			WriteCaptureLogMessage("Searching for message string '" + szMessage + "'", 0);
			foreach (IHTMLElement element in collection)
			{
				string sInnerText = element.innerText;
				if (sInnerText != null)
				{
					if (sInnerText.ToUpper().IndexOf(szMessage.ToUpper()) >= 0)
					{
						WriteCaptureLogMessage("Found message string '" + szMessage + "'", 0);
						WriteCaptureLogMessage("IE Driver method CheckPageForMessage() complete", 0);
						return true;
					}
				}
			}

			WriteCaptureLogMessage("Message string '" + szMessage + "' was not found", 0);
			WriteCaptureLogMessage("IE Driver method CheckPageForMessage() complete", 0);
			return false;
		}

		/// <summary>
		/// Stores the full outerHTML of each matching anchor. The Exact variants store innerHTML
		/// instead.
		/// </summary>
		public void GetFileNames(string[] FileNames, string[] FileTypes)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNames() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			WriteCaptureLogMessage("Searching for file names for download types", 0);
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					// Each non-null type is tested separately, so a link matching two types is
					// stored twice. Null entries let callers pass a partly filled type array.
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if (ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0)
							{
								WriteCaptureLogMessage("Found file name '" + element.outerHTML + "'", 0);
								// i is not bounded by FileNames.Length. More matches than slots
								// throws IndexOutOfRangeException. Slots past the last match keep
								// the values they had.
								FileNames[i] = element.outerHTML;
								i++;
							}
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNames() complete", 0);
		}

		public void GetExactFileNames(string[] FileNames, string[] FileTypes)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if (ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0)
							{
								FileNames[i] = element.innerHTML;
								i++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// FileNames and FileLinks are filled in step: slot i of each holds the innerHTML and
		/// outerHTML of the same anchor. Both arrays need as many slots as there are matches.
		/// </summary>
		public void GetFileNamesAndLinks(string[] FileNames, string[] FileLinks, string[] FileTypes)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinks() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if (ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0)
							{
								WriteCaptureLogMessage("Found file name '" + element.innerHTML + "'", 0);
								FileNames[i] = element.innerHTML;
								FileLinks[i] = element.outerHTML;
								i++;
							}
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinks() complete", 0);
		}

		/// <summary>
		/// Like GetFileNamesAndLinks, but the filter must also appear after the first character of
		/// the anchor's outerHTML.
		/// </summary>
		public void GetFileNamesAndLinksWithFilter(string[] sFileNames, string[] sFileLinks, string[] sFileTypes, string sFilter)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithFilter() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in sFileTypes)
					{
						if (sFileType != null)
						{
							//
							// Check if the filter and the types are available in the link
							//
							if ((ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0) && (ElementString.ToUpper().IndexOf(sFilter.ToUpper()) > 0))
							{
								WriteCaptureLogMessage("Found file name '" + element.innerHTML + "'", 0);
								sFileNames[i] = element.innerHTML;
								sFileLinks[i] = element.outerHTML;
								i++;
							}
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithFilter() complete", 0);
		}

		/// <summary>
		/// Like GetFileNamesAndLinks, but anchors whose outerHTML contains the filter anywhere are
		/// skipped.
		/// </summary>
		public void GetFileNamesAndLinksWithoutFilter(string[] sFileNames, string[] sFileLinks, string[] sFileTypes, string sFilter)
		{
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithoutFilter() accessed", 0);
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in sFileTypes)
					{
						if (sFileType != null)
						{
							//
							// Check if the filter is not available, but the types are available
							//
							if ((ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0) && (ElementString.ToUpper().IndexOf(sFilter.ToUpper()) < 0))
							{
								WriteCaptureLogMessage("Found file name '" + element.innerHTML + "'", 0);
								sFileNames[i] = element.innerHTML;
								sFileLinks[i] = element.outerHTML;
								i++;
							}
						}
					}
				}
			}
			WriteCaptureLogMessage("IE Driver method GetFileNamesAndLinksWithoutFilter() complete", 0);
		}

		/// <summary>
		/// Stores outerHTML of anchors that contain a type and do not contain ExcludeLabel. Same
		/// slot rules as GetFileNames.
		/// </summary>
		public void GetExclusiveFileNames(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if ((ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper()) < 0))
							{
								FileNames[i] = element.outerHTML;
								i++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same selection as GetExclusiveFileNames, but stores innerHTML.
		/// </summary>
		public void GetExactExclusiveFileNames(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if ((ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper()) < 0))
							{
								FileNames[i] = element.innerHTML;
								i++;
							}
						}
					}
				}
			}
		}

		public void GetFilteredFileNamesByAnchor(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if ((ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper()) < 0))
							{
								FileNames[i] = element.innerHTML;
								i++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Searches B elements instead of anchors and stores their innerHTML.
		/// </summary>
		public void GetFilteredFileNamesByBoldText(string[] FileNames, string[] FileTypes, string ExcludeLabel)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the file names in the bold text
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <B> elements
				//
				if (element.tagName.ToUpper().Equals("B"))
				{
					string ElementString = element.outerHTML;
					foreach (string sFileType in FileTypes)
					{
						if (sFileType != null)
						{
							if ((ElementString.ToUpper().IndexOf(sFileType.ToUpper()) > 0) && (ElementString.ToUpper().IndexOf(ExcludeLabel.ToUpper()) < 0))
							{
								FileNames[i] = element.innerHTML;
								i++;
							}
						}
					}
				}
			}
		}

		public void GetFileNamesByAnchorAndRange(string[] sFileNames, string[] sFileTypes, string[] sRange)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <A HREF> elements
				//
				if (element.tagName.ToUpper().Equals("A"))
				{
					string sNameElement = element.innerHTML;
					foreach (string sFileType in sFileTypes)
					{
						if (sFileType != null)
						{
							if (sNameElement.ToUpper().IndexOf(sFileType.ToUpper()) >= 0)
							{
								// Types and range items are matched against the link's innerHTML,
								// not its href. Each range item that matches adds another slot, so
								// one link can be stored several times.
								foreach (string sRangeItem in sRange)
								{
									if (sRangeItem != null)
									{
										if (sNameElement.ToUpper().IndexOf(sRangeItem.ToUpper()) >= 0)
										{
											sFileNames[i] = sNameElement;
											i++;
										}
									}
								}
							}
						}
					}
				}
			}
		}

		public void GetFileNamesByTableAndRange(string[] sFileNames, string[] sFileTypes, string[] sRange)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the links from the link
			//
			int i = 0;
			bool 
				AnchorFound = false;
			string
				sANameElement = "",
				sTextName = "",
				sTDNameElement = "";

			// doc.all lists elements in document order with each parent before its children, so a
			// TD that encloses the matched anchor comes before the anchor and is never the cell
			// tested. The cell tested is the first TD that follows the anchor.
			foreach (IHTMLElement element in collection)
			{
				//
				// Get <A> Anchor elements
				//
				if ((element.tagName.ToUpper().Equals("A")) && (!AnchorFound))
				{
					sANameElement = element.innerHTML;
					sTextName = element.innerText;
					foreach (string sFileType in sFileTypes)
					{
						if (sFileType != null)
						{
							if (sANameElement.ToUpper().IndexOf(sFileType.ToUpper()) >= 0)
								AnchorFound = true;
						}
					}
				}

				//
				// Get <TD> Table elements after getting the Anchor element
				//
				if (element.tagName.ToUpper().Equals("TD"))
				{
					// Once an anchor arms the search, later anchors are skipped until a TD is
					// reached. That TD disarms the search whether or not a range item matched, so
					// each armed anchor is tested against exactly one following cell. Example: A
					// "x.835", A "y.835", TD "0105" with range "0105" stores only the text of x.
					if (AnchorFound)
					{
						sTDNameElement = element.innerHTML;
						foreach (string sRangeItem in sRange)
						{
							if (sRangeItem != null)
							{
								if (sTDNameElement.ToUpper().IndexOf(sRangeItem.ToUpper()) >= 0)
								{
									sFileNames[i] = sTextName;
									i++;
								}
							}
						}
						sANameElement = "";
						sTextName = "";
						sTDNameElement = "";
						AnchorFound = false;
					}
				}
			}
		}

		public string GetBoldTextContentsInParagraph(string sFilter)
		{
			//
			// Get the current HTML document
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;

			//
			// Search for the bold text from the paragraph
			//
			bool ParagraphFound = false;
			foreach (IHTMLElement element in collection)
			{
				//
				// Get only <P> paragraph elements
				//
				if ((element.tagName.ToUpper().Equals("P")) && (!ParagraphFound))
				{
					string ElementString = element.outerHTML;
					// The filter must occur after position 0 of the paragraph's outerHTML. Once
					// one paragraph matches, later paragraphs are not tested.
					if ((ElementString != null) && (ElementString.ToUpper().IndexOf(sFilter.ToUpper()) > 0))
					{
						//
						// We found the paragraph element we wanted
						//
						ParagraphFound = true;
					}
				}

				// Returns the first B after the matched paragraph in document order, even if it
				// lies outside that paragraph. Returns an empty string if none follows.
				if (element.tagName.ToUpper().Equals("B"))
				{
					//
					// Return the innerHTML of the bold text
					//
					if (ParagraphFound)
						return element.innerHTML;
				}
			}

			return "";
		}

		public bool SubmitFormByName(string sFormName, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method SubmitFormByName() accessed", 0);
			//
			// Get the Form submit element
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLFormElement fe = doc.all.item(sFormName, 0) as IHTMLFormElement;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Submit the form
			//
			WriteCaptureLogMessage("Submitting form '" + sFormName + "'", 0);
			// form.submit() posts without firing the form's onsubmit handler, so page-side
			// validation in that handler does not run.
			fe.submit();

			//
			// Check if we want to wait or not
			//
			if (bWait)
			{
				if (WaitForPage() == false)
				{
					WriteCaptureLogMessage("WaitForPage() timed out for ClickButton()", 0);
					//
					// WaitForPage timed out, so determine what needs to be done next
					// First check if the URL changed. If it changed, refresh the page
					//
					sCurrentUrl = GetLocationUrl();
					WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
					if (!sCurrentUrl.Equals(sOriginalUrl))
					{
						WriteCaptureLogMessage("Attempting to refresh page", 0);
						//
						// Some sites need the wait for page stopped first
						//
						Stop();
						if (Refresh(true) == true)
							WriteCaptureLogMessage("Refresh successful", 0);
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}
					else
					{
						WriteCaptureLogMessage("Attempting to re-submit form", 0);
						// When the URL has not changed after a timeout, the same form is submitted
						// a second time.
						fe.submit();
						if (WaitForPage() == true)
							WriteCaptureLogMessage("Page loaded successfully", 0);
						else
						{
							WriteCaptureLogMessage("Page cannot currently load", 0);
							return false;
						}
					}

				}
				System.Threading.Thread.Sleep(2000);
			}

			WriteCaptureLogMessage("IE Driver method SubmitFormByName() complete", 0);
			return true;
		}

		public bool SubmitFormByLegend(string sLegend, bool bWait)
		{
			WriteCaptureLogMessage("IE Driver method SubmitFormByLegend() accessed", 0);
			//
			// Get the Form submit element
			//
			IHTMLDocument2 doc = ieMain.Document as IHTMLDocument2;
			IHTMLElementCollection collection = doc.all;
			bool bisSubmitted = false;
			string sOriginalUrl = GetLocationUrl();
			string sCurrentUrl = sOriginalUrl;
			WriteCaptureLogMessage("Original URL is " + sOriginalUrl + "", 0);

			//
			// Submit the form
			//
			foreach (IHTMLElement element in collection)
			{
				// Every form whose innerHTML contains the legend is submitted. The scan does not
				// stop at the first one. Returns true if at least one was submitted.
				if (element is HTMLFormElementClass)
				{
					if ((element != null) && (element.innerHTML.ToUpper().IndexOf(sLegend.ToUpper()) >= 0))
					{
						WriteCaptureLogMessage("Submitting form element with the legend '" + sLegend + "'", 0);
						IHTMLFormElement fe = element as IHTMLFormElement;
						fe.submit();
						bisSubmitted = true;
						//
						// Check if we want to wait or not
						//

						if (bWait)
						{
							if (WaitForPage() == false)
							{
								WriteCaptureLogMessage("WaitForPage() timed out for ClickButton()", 0);
								//
								// WaitForPage timed out, so determine what needs to be done next
								// First check if the URL changed. If it changed, refresh the page
								//
								sCurrentUrl = GetLocationUrl();
								WriteCaptureLogMessage("Current URL is " + sCurrentUrl + "", 0);
								if (!sCurrentUrl.Equals(sOriginalUrl))
								{
									WriteCaptureLogMessage("Attempting to refresh page", 0);
									//
									// Some sites need the wait for page stopped first
									//
									Stop();
									if (Refresh(true) == true)
										WriteCaptureLogMessage("Refresh successful", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
								else
								{
									WriteCaptureLogMessage("Attempting to re-submit form", 0);
									fe.submit();
									if (WaitForPage() == true)
										WriteCaptureLogMessage("Page loaded successfully", 0);
									else
									{
										WriteCaptureLogMessage("Page cannot currently load", 0);
										return false;
									}
								}
							}
							System.Threading.Thread.Sleep(2000);
						}
					}
				}
			}

			WriteCaptureLogMessage("IE Driver method SubmitFormByLegend() complete", 0);
			return bisSubmitted;
		}

		/// <summary>
		/// Submits the form that owns the edit box, if there is one.
		/// </summary>
		public void SubmitFormThatEditBoxIsIn(string EditboxName)
		{
			IHTMLFormElement fe;
			//
			// Get the Form submit element
			//
			HTMLInputElement tbElement = GetElement(EditboxName);
			fe = tbElement.form;
			if (fe != null)
				fe.submit();
			// Waits even when the edit box has no enclosing form and nothing was submitted.
			WaitForPage();
		}

		private IHTMLDocument2 Document2FromFrameList(ArrayList FrameList)
		{
			IHTMLDocument2 doc;
			IHTMLFrameBase fb;

			doc = ieMain.Document as IHTMLDocument2;
			// Each name is looked up in the document of the frame found before it, so the list
			// runs from outermost to innermost. An empty list returns the top document.
			foreach (string sFrame in FrameList)
			{
				fb = doc.all.item(sFrame, 0) as IHTMLFrameBase;
				// The frame element is cast to IWebBrowser2 to reach the document it hosts.
				doc = (IHTMLDocument2)((IWebBrowser2)fb).Document;
			}

			return doc;
		}

		/// <summary>
		/// Sets the value in the innermost frame named by FrameList. No wait follows.
		/// </summary>
		public void EditBoxInFrameSet(ArrayList FrameList, string Editboxname, string Value)
		{
			IHTMLDocument2 doc;
			IHTMLInputElement tbElement;
			doc = Document2FromFrameList(FrameList);
			tbElement = doc.all.item(Editboxname, 0) as IHTMLInputElement;
			tbElement.value = Value;
		}

		/// <summary>
		/// Submits the form in the innermost frame without waiting for the page.
		/// </summary>
		public void FormInFrameSubmit(ArrayList FrameList, string FormName)
		{
			IHTMLDocument2 doc;
			IHTMLFormElement fe;
			doc = Document2FromFrameList(FrameList);
			fe = doc.all.item(FormName, 0) as IHTMLFormElement;
			fe.submit();
		}

		public void DownloadFile(string sUri, string sFilePath)
		{
			// WebClient sends its own request, outside the IE session, so cookies from pages
			// opened in the browser are not sent with it. An existing file at sFilePath is
			// overwritten.
			WebClient GetFile = new WebClient();
			GetFile.DownloadFile(sUri, sFilePath);
		}

		public void UploadFile(string sUri, string sFilePath)
		{
			WebClient PutFile = new WebClient();
			// WebClient.UploadFile with no method argument sends the file with POST as multipart
			// form data.
			PutFile.UploadFile(sUri, sFilePath);
		}
	}
}
