/*
 * Wraps TCPSettingForm as a CommonDialog, so callers get the standard ShowDialog flow while every
 * property reads and writes the form directly.
 */
using System;
using System.Windows.Forms;

namespace BarcodePrinter_API.Comm {
	/// <summary>
	/// Asks for a printer's network address and port. One form serves every showing, so values
	/// persist until Reset.
	/// </summary>
	public class TCPDialog : CommonDialog {
		/// <summary>
		/// Created in the constructor and never replaced; the dialog keeps no copies of the form's
		/// values.
		/// </summary>
		private TCPSettingForm _TCPform;

		/// <summary>
		/// One address of the list, and whether it is checked.
		/// </summary>
		public class TCPListItem {
			public string Address { get; set; }
			public int Port { get; set; }
			public bool Checked { get; set; }
		}

		public string Caption {
			get { return this._TCPform.Text; }
			set { this._TCPform.Text = value; }
		}

		public string Address {
			get { return this._TCPform.Address; }
			set { this._TCPform.Address = value; }
		}

		public int Port {
			get { return this._TCPform.Port; }
			set { this._TCPform.Port = value; }
		}

		public int[] PortList {
			get { return this._TCPform.PortList; }
			set { this._TCPform.PortList = value; }
		}

		public TCPListItem[] AddressList {
			get { return this._TCPform.AddressList; }
			set { this._TCPform.AddressList = value; }
		}

		public bool EnablePort {
			get { return this._TCPform.EnablePort; }
			set { this._TCPform.EnablePort = value; }
		}

		public bool MultiSelect {
			get { return this._TCPform.MultiSelect; }
			set { this._TCPform.MultiSelect = value; }
		}

		public bool SupportNonIPAddress {
			get { return this._TCPform.SupportNonIPAddress; }
			set { this._TCPform.SupportNonIPAddress = value; }
		}

		public string MessageBoxCaption {
			get { return this._TCPform.MessageBoxCaption; }
			set { this._TCPform.MessageBoxCaption = value; }
		}

		public TCPDialog() {
			// Each property below depends on this form existing, so it must be built before any
			// property is touched.
			this._TCPform = new TCPSettingForm();
		}

		public override void Reset() {
			this._TCPform.Reset();
		}

		/// <summary>
		/// hwndOwner is ignored and the form is shown modally on its own. Returning true is what
		/// makes CommonDialog.ShowDialog report OK, so any other form result reads as Cancel.
		/// </summary>
		protected override bool RunDialog(IntPtr hwndOwner) {
			if (DialogResult.OK == this._TCPform.ShowDialog()) {
				return true;
			} else {
				return false;
			}
		}
	}
}
