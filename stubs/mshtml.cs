// Stand-in for Internet Explorer: the MSHTML document object model that IeDriver reads and acts
// on, which no machine here has. Each object wraps the AngleSharp node of the page shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AngleSharp.Dom;
using AngleSharp.Dom.Events;
using AngleSharp.Html.Dom;
using AngleSharp.Js;
using SHDocVw;

namespace mshtml
{
	public interface IHTMLElement
	{
		string tagName { get; }
		string innerHTML { get; }
		string outerHTML { get; }
		string innerText { get; }
		string outerText { get; set; }
		IHTMLElement parentElement { get; }
		void click();
	}

	public interface IHTMLElement3
	{
		bool FireEvent(string bstrEventName, ref object pvarEventObject);
	}

	public interface IHTMLInputElement
	{
		string value { get; set; }
		IHTMLFormElement form { get; }
	}

	public interface HTMLInputElement : IHTMLElement, IHTMLInputElement
	{
		void focus();
		void setActive();
		void clearAttributes();
	}

	public interface IHTMLFormElement
	{
		void submit();
	}

	public interface HTMLSelectElement : IHTMLElement
	{
	}

	public interface DispHTMLSelectElement
	{
		object onchange { get; }
		object document { get; }
	}

	public interface IHTMLFrameBase
	{
	}

	public interface IHTMLEventObj
	{
	}

	public interface IHTMLWindow2
	{
		object execScript(string code, string language);
	}

	public interface IHTMLElementCollection : IEnumerable
	{
		object item(object name, object index);
	}

	public interface IHTMLDocument2
	{
		IHTMLElementCollection all { get; }
		IHTMLElement body { get; }
		object Script { get; }
		IHTMLWindow2 parentWindow { get; }
		bool execCommand(string cmdID, bool showUI, object value);
		object open(string url, object name, object features, object replace);
	}

	public interface IHTMLDocument4
	{
		IHTMLEventObj CreateEventObject(ref object pvarEventObject);
	}

	public interface HTMLDocument : IHTMLDocument2, IHTMLDocument4
	{
		IHTMLElement getElementById(string v);
		IHTMLElementCollection getElementsByTagName(string v);
	}

	public class HTMLDocumentClass : HTMLDocument
	{
		private readonly IDocument Node;

		internal HTMLDocumentClass(IDocument Node)
		{
			this.Node = Node;
		}

		public IHTMLElementCollection all
		{
			get { return new HTMLElementCollectionClass(Node.All); }
		}

		public IHTMLElement body
		{
			get { return HTMLGenericElementClass.Wrap(Node.Body); }
		}

		public object Script
		{
			get { return parentWindow; }
		}

		public IHTMLWindow2 parentWindow
		{
			get { return new HTMLWindow2Class(Node); }
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			if (!cmdID.Equals("Refresh", StringComparison.OrdinalIgnoreCase))
				return false;
			InternetExplorerClass.FromDocument(Node).Refresh();
			return true;
		}

		public object open(string url, object name, object features, object replace)
		{
			InternetExplorerClass.FromDocument(Node).Open(new Url(Node.BaseUrl, url));
			return parentWindow;
		}

		public IHTMLEventObj CreateEventObject(ref object pvarEventObject)
		{
			return new HTMLEventObjClass();
		}

		public IHTMLElement getElementById(string v)
		{
			return HTMLGenericElementClass.Wrap(Node.GetElementById(v));
		}

		public IHTMLElementCollection getElementsByTagName(string v)
		{
			return new HTMLElementCollectionClass(Node.GetElementsByTagName(v));
		}
	}

	public class HTMLWindow2Class : IHTMLWindow2
	{
		private readonly IDocument Node;

		internal HTMLWindow2Class(IDocument Node)
		{
			this.Node = Node;
		}

		public object execScript(string code, string language)
		{
			return Node.ExecuteScript(code);
		}
	}

	public class HTMLEventObjClass : IHTMLEventObj
	{
	}

	/// <summary>
	/// A snapshot of the elements in document order, so the page may change while it is walked.
	/// </summary>
	public class HTMLElementCollectionClass : IHTMLElementCollection
	{
		private readonly List<IElement> Nodes;

		internal HTMLElementCollectionClass(IEnumerable<IElement> Nodes)
		{
			this.Nodes = new List<IElement>(Nodes);
		}

		public object item(object name, object index)
		{
			int iIndex = (index is int) ? (int)index : 0;
			foreach (IElement Node in Nodes)
			{
				if (((Node.Id == (string)name) || (Node.GetAttribute("name") == (string)name)) && (iIndex-- == 0))
					return HTMLGenericElementClass.Wrap(Node);
			}
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			List<IHTMLElement> Elements = new List<IHTMLElement>();
			foreach (IElement Node in Nodes)
				Elements.Add(HTMLGenericElementClass.Wrap(Node));
			return Elements.GetEnumerator();
		}
	}

	public class HTMLGenericElementClass : IHTMLElement, IHTMLElement3
	{
		internal readonly IElement Node;

		internal HTMLGenericElementClass(IElement Node)
		{
			this.Node = Node;
		}

		internal static IHTMLElement Wrap(IElement Node)
		{
			if (Node == null)
				return null;
			switch (Node.TagName.ToUpperInvariant())
			{
				case "INPUT":
					return new HTMLInputElementClass(Node);
				case "FORM":
					return new HTMLFormElementClass(Node);
				case "SELECT":
					return new HTMLSelectElementClass(Node);
				case "OPTION":
					return new HTMLOptionElementClass(Node);
				case "FRAME":
				case "IFRAME":
					return new HTMLFrameElementClass(Node);
				default:
					return new HTMLGenericElementClass(Node);
			}
		}

		public string tagName
		{
			get { return Node.TagName.ToUpperInvariant(); }
		}

		public string innerHTML
		{
			get { return Node.InnerHtml; }
		}

		public virtual string outerHTML
		{
			get { return Node.OuterHtml; }
		}

		public string innerText
		{
			get { return Node.TextContent; }
		}

		//
		// Setting the outer text replaces the element by that text
		//
		public virtual string outerText
		{
			get { return Node.TextContent; }
			set { Node.Replace(Node.Owner.CreateTextNode(value)); }
		}

		public IHTMLElement parentElement
		{
			get { return Wrap(Node.ParentElement); }
		}

		public virtual void click()
		{
			// Runs the onclick script, then what the element does: a link navigates, a submit
			// button submits its form.
			IHtmlElement Clicked = Node as IHtmlElement;
			if (Clicked != null)
				Clicked.DoClick();
		}

		public bool FireEvent(string bstrEventName, ref object pvarEventObject)
		{
			// "onchange" fires "change"
			return Node.Dispatch(new Event(bstrEventName.Substring(2)));
		}
	}

	public class HTMLInputElementClass : HTMLGenericElementClass, HTMLInputElement
	{
		internal HTMLInputElementClass(IElement Node) : base(Node)
		{
		}

		private IHtmlInputElement Input
		{
			get { return (IHtmlInputElement)Node; }
		}

		public string value
		{
			get { return Input.Value; }
			set { Input.Value = value; }
		}

		public IHTMLFormElement form
		{
			get { return Wrap(Input.Form) as IHTMLFormElement; }
		}

		//
		// A button's caption is its value
		//
		public override string outerText
		{
			get
			{
				if ((Input.Type == "button") || (Input.Type == "submit") || (Input.Type == "reset"))
					return Input.Value;
				return base.outerText;
			}
			set { base.outerText = value; }
		}

		public override void click()
		{
			// A user's click toggles a check box and sets a radio button; DoClick does neither.
			if (Input.Type == "checkbox")
				Input.IsChecked = !Input.IsChecked;
			else if (Input.Type == "radio")
				Input.IsChecked = true;
			base.click();
		}

		public void focus()
		{
			Input.DoFocus();
		}

		public void setActive()
		{
			Input.DoFocus();
		}

		//
		// Removes every attribute but id and type, which IE keeps once the input is in the page
		//
		public void clearAttributes()
		{
			foreach (IAttr Attribute in new List<IAttr>(Node.Attributes))
			{
				if ((Attribute.Name != "id") && (Attribute.Name != "type"))
					Node.RemoveAttribute(Attribute.Name);
			}
		}
	}

	public class HTMLFormElementClass : HTMLGenericElementClass, IHTMLFormElement
	{
		internal HTMLFormElementClass(IElement Node) : base(Node)
		{
		}

		//
		// Sends the fields to the action without running onsubmit, as IE does
		//
		public void submit()
		{
			((IHtmlFormElement)Node).SubmitAsync();
		}
	}

	public class HTMLSelectElementClass : HTMLGenericElementClass, HTMLSelectElement, DispHTMLSelectElement
	{
		internal HTMLSelectElementClass(IElement Node) : base(Node)
		{
		}

		public object onchange
		{
			get { return (object)Node.GetAttribute("onchange") ?? DBNull.Value; }
		}

		public object document
		{
			get { return new HTMLDocumentClass(Node.Owner); }
		}
	}

	public class HTMLOptionElementClass : HTMLGenericElementClass
	{
		internal HTMLOptionElementClass(IElement Node) : base(Node)
		{
		}

		//
		// IE writes the live selection into an option's outerHTML: "selected" stands on the
		// option its drop box shows now, and on no other
		//
		public override string outerHTML
		{
			get
			{
				IElement Copy = (IElement)Node.Clone(true);
				Copy.RemoveAttribute("selected");
				if (((IHtmlOptionElement)Node).IsSelected)
					Copy.SetAttribute("selected", "");
				return Copy.OuterHtml;
			}
		}
	}

	/// <summary>
	/// A FRAME or IFRAME, and the window inside it that shows the page from its src
	/// </summary>
	public class HTMLFrameElementClass : HTMLGenericElementClass, IHTMLFrameBase, IWebBrowser2
	{
		private static readonly ConditionalWeakTable<IElement, InternetExplorerClass> Frames = new ConditionalWeakTable<IElement, InternetExplorerClass>();

		internal HTMLFrameElementClass(IElement Node) : base(Node)
		{
		}

		public object Document
		{
			get
			{
				InternetExplorerClass Browser;
				lock (Frames)
				{
					if (!Frames.TryGetValue(Node, out Browser))
					{
						Browser = new InternetExplorerClass();
						Frames.Add(Node, Browser);
						Browser.Open(new Url(Node.Owner.BaseUrl, Node.GetAttribute("src"))).Wait();
					}
				}
				return Browser.Document;
			}
		}
	}
}
