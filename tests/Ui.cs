// Test helper: drives the programs' windows as a person would. Each step waits until the window it
// names is on top, then acts on it; the steps run from a WinForms timer, so they also answer the
// modal dialogs that the program opens from within a step. A message box that no step expects is
// recorded in Unexpected and closed, so that a test fails instead of hanging.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
	public class Ui : IDisposable
	{
		private readonly Queue<KeyValuePair<Predicate<Form>, Action<Form>>> m_Steps = new Queue<KeyValuePair<Predicate<Form>, Action<Form>>>();
		private readonly Timer m_Timer = new Timer();
		public readonly List<string> Messages = new List<string>();
		public readonly List<string> Unexpected = new List<string>();
		private bool m_bPosted = false;

		public Ui()
		{
			// Mono's file dialogs open on the desktop folder, and refuse a file name while it is missing.
			System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
			m_Timer.Interval = 50;
			m_Timer.Tick += Tick;
			m_Timer.Start();
		}

		public Ui On<T>(Action<T> act) where T : Form
		{
			m_Steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(f => f is T, f => act((T)f)));
			return this;
		}

		/// <summary>The next message box: its text goes to Messages, and it closes with the answer.</summary>
		public Ui Answer(DialogResult result)
		{
			m_Steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(IsMessageBox, f =>
			{
				Messages.Add(MessageText(f));
				f.DialogResult = result;
			}));
			return this;
		}

		/// <summary>The next open or save dialog: types the path as its file name and confirms.</summary>
		public Ui ChooseFile(string sPath)
		{
			m_Steps.Enqueue(new KeyValuePair<Predicate<Form>, Action<Form>>(f => f.GetType().Name == "DialogForm", f =>
			{
				foreach (Control c in f.Controls)
					if (c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle != ComboBoxStyle.DropDownList)
						c.Text = sPath;
				foreach (Control c in f.Controls)
					if (c is Button && (c.Text == "Save" || c.Text == "Open"))
						typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
			}));
			return this;
		}

		/// <summary>Pumps messages until every step has run.</summary>
		public void Run()
		{
			DateTime dtEnd = DateTime.Now.AddSeconds(30);
			while (m_Steps.Count > 0 && DateTime.Now < dtEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		private static bool IsMessageBox(Form f)
		{
			return f.GetType().Name == "MessageBoxForm";
		}

		private static string MessageText(Form f)
		{
			return (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
		}

		private void Tick(object sender, EventArgs e)
		{
			if (m_bPosted)
				return;
			Form top = null;
			foreach (Form f in Application.OpenForms)
				if (f.Visible)
					top = f;
			if (top == null)
				return;
			if (m_Steps.Count > 0 && m_Steps.Peek().Key(top))
			{
				// Run from the message loop rather than from the tick, so that the dialogs the step
				// opens get their own ticks.
				Action<Form> step = m_Steps.Dequeue().Value;
				m_bPosted = true;
				top.BeginInvoke(new Action(() => { m_bPosted = false; step(top); }));
			}
			else if (IsMessageBox(top) && top.DialogResult == DialogResult.None)
			{
				Unexpected.Add(MessageText(top));
				top.DialogResult = DialogResult.Cancel;
			}
		}

		public void Dispose()
		{
			m_Timer.Stop();
			m_Timer.Dispose();
		}

		public static T Get<T>(object target, string sField)
		{
			return (T)target.GetType().GetField(sField, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
		}

		public static void Click(Form form, string sButton)
		{
			Get<Button>(form, sButton).PerformClick();
		}

		public static void Type(Form form, string sTextBox, string sText)
		{
			Get<Control>(form, sTextBox).Text = sText;
		}
	}
}
