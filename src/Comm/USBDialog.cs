/*
 * Lets a caller pick a USB device through the standard CommonDialog pattern: ShowDialog calls
 * RunDialog, which shows a USBSettingForm modally. The form fills a two-column list from
 * USBConnection.GetDevicePaths on load and on Search, and preselects the row whose path equals
 * DevicePath. OK copies the selected row into DevicePath, HardwareID and ModelName, or clears all
 * three when nothing is selected. The wrapper's properties then read those values from the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodePrinter_API.Comm {
	public class USBDialog : CommonDialog {
		private USBSettingForm _USBform;

		public string Caption {
			get { return this._USBform.Text; }
			set { this._USBform.Text = value; }
		}

		public string DevicePath {
			get { return this._USBform.DevicePath; }
			set { this._USBform.DevicePath = value; }
		}

		public string HardwareID {
			get { return this._USBform.HardwareID; }
		}

		public string ModelName {
			get { return this._USBform.ModelName; }
		}

		public USBDialog() {
			this._USBform = new USBSettingForm();
		}

		public override void Reset() {
			this._USBform.Reset();
		}

		/// <summary>
		/// CommonDialog.ShowDialog turns true into DialogResult.OK and false into
		/// DialogResult.Cancel, so Cancel or closing the window reports Cancel.
		/// </summary>
		protected override bool RunDialog(IntPtr hwndOwner) {
			if (DialogResult.OK == this._USBform.ShowDialog()) {
				return true;
			} else {
				return false;
			}
		}
	}

	internal class USBSettingForm : Form {
		private System.ComponentModel.IContainer components = null;

		private Button button_Cancel;
		private Button button_OK;
		private Button button_Search;
		private ListView listView_DeviceInfo;

		private string _devicePath;

		public string DevicePath {
			get { return this._devicePath; }
			set {
				// An empty value is allowed so Reset and OK can clear the path. Any other value
				// must contain DeviceManagement.USBDeviceUUID or the setter throws, and a null
				// value throws at value.Length.
				if ((0 == value.Length) || (-1 != value.IndexOf(DeviceManagement.USBDeviceUUID))) {
					this._devicePath = value;
				} else {
					throw new BarcodePrinterIllegalArgumentException();
				}
			}
		}

		public string HardwareID {
			get;
			private set;
		}

		public string ModelName {
			get;
			private set;
		}

		public USBSettingForm() {
			this.InitializeComponent();
			// Runs after InitializeComponent so all three properties start as empty strings rather
			// than null.
			this.Reset();
		}

		public void Reset() {
			this.DevicePath = "";
			this.HardwareID = "";
			this.ModelName = "";
		}

		private void USBSettingForm_Load(object sender, EventArgs e) {
			try {
				ColumnHeader modelNameColumn = new ColumnHeader();
				modelNameColumn.Text = @"Model Name";
				modelNameColumn.TextAlign = HorizontalAlignment.Right;
				modelNameColumn.Width = 150;
				ColumnHeader hardwareIdColumn = new ColumnHeader();
				hardwareIdColumn.Text = @"Hardware ID";
				hardwareIdColumn.TextAlign = HorizontalAlignment.Left;
				hardwareIdColumn.Width = 200;

				this.listView_DeviceInfo.BeginUpdate();
				this.listView_DeviceInfo.Columns.Clear();
				this.listView_DeviceInfo.Items.Clear();
				this.listView_DeviceInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
					modelNameColumn,
					hardwareIdColumn
				});

				string[] hardwareIds = new string[]{};
				string[] modelNames = new string[]{};
				string[] paths = USBConnection.GetDevicePaths(ref hardwareIds, ref modelNames);

				// hardwareIds and modelNames must be at least as long as paths.
				int i, count = paths.Length;
				for (i = 0; i < count; i++){
					ListViewItem item = new ListViewItem();
					item.Text = modelNames[i];
					// The device path is kept only in the tooltip, and the OK handler and the
					// preselection loop read it back from there.
					item.ToolTipText = paths[i];
					item.SubItems.Add(hardwareIds[i]);
					this.listView_DeviceInfo.Items.Add(item);
				}
			} catch {
			} finally {
				// Ended here so that a failure partway through enumeration still lets the list repaint.
				this.listView_DeviceInfo.EndUpdate();
				// count ends at the last row's index, so -1 means the list is empty. With three
				// rows and a match at row 1, count ends at 2 and index at 1. With no match, index
				// stays 0 and the first row is selected, and with several matches the last one
				// wins.
				int index = 0, count = -1;
				foreach (ListViewItem item in this.listView_DeviceInfo.Items) {
					count++;
					if (item.ToolTipText == this.DevicePath) {
						index = count;
					}
				}
				if (-1 != count) {
					this.listView_DeviceInfo.Items[index].Selected = true;
					this.listView_DeviceInfo.TopItem = this.listView_DeviceInfo.Items[index];
					this.listView_DeviceInfo.Select();
				}
			}
		}

		private void button_Search_Click(object sender, EventArgs e) {
			this.listView_DeviceInfo.Items.Clear();
			// The load handler also rebuilds the columns and repeats the preselection.
			this.USBSettingForm_Load(sender, e);
		}

		private void button_OK_Click(object sender, EventArgs e) {
			if (this.listView_DeviceInfo.SelectedItems.Count != 0) {
				ListViewItem item = this.listView_DeviceInfo.SelectedItems[0];
				// This goes through the validating setter, so a listed path without the UUID
				// throws here.
				this.DevicePath = item.ToolTipText;
				this.HardwareID = item.SubItems[1].Text;
				this.ModelName = item.SubItems[0].Text;
			} else {
				this.DevicePath = "";
				this.HardwareID = "";
				this.ModelName = "";
			}
			// Setting DialogResult closes the modal form, and OK is returned even when nothing was
			// selected.
			this.DialogResult = DialogResult.OK;
		}
		private void button_Cancel_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.button_Cancel = new System.Windows.Forms.Button();
			this.button_OK = new System.Windows.Forms.Button();
			this.button_Search = new System.Windows.Forms.Button();
			this.listView_DeviceInfo = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			//
			// button_Cancel
			//
			this.button_Cancel.Location = new System.Drawing.Point(200, 152);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(80, 23);
			this.button_Cancel.TabIndex = 1;
			this.button_Cancel.Text = "Cancel";
			this.button_Cancel.UseVisualStyleBackColor = true;
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			//
			// button_OK
			//
			this.button_OK.Location = new System.Drawing.Point(106, 152);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(80, 23);
			this.button_OK.TabIndex = 0;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = true;
			this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
			//
			// button_Search
			//
			this.button_Search.Location = new System.Drawing.Point(12, 152);
			this.button_Search.Name = "button_Search";
			this.button_Search.Size = new System.Drawing.Size(80, 23);
			this.button_Search.TabIndex = 2;
			this.button_Search.Text = "Search";
			this.button_Search.UseVisualStyleBackColor = true;
			this.button_Search.Click += new System.EventHandler(this.button_Search_Click);
			//
			// listView_DeviceInfo
			//
			this.listView_DeviceInfo.FullRowSelect = true;
			this.listView_DeviceInfo.HideSelection = false;
			this.listView_DeviceInfo.Location = new System.Drawing.Point(12, 12);
			this.listView_DeviceInfo.Name = "listView_DeviceInfo";
			this.listView_DeviceInfo.ShowItemToolTips = true;
			this.listView_DeviceInfo.Size = new System.Drawing.Size(268, 128);
			this.listView_DeviceInfo.TabIndex = 3;
			this.listView_DeviceInfo.UseCompatibleStateImageBehavior = false;
			this.listView_DeviceInfo.View = System.Windows.Forms.View.Details;
			//
			// USBSettingForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 188);
			this.Controls.Add(this.listView_DeviceInfo);
			this.Controls.Add(this.button_Search);
			this.Controls.Add(this.button_Cancel);
			this.Controls.Add(this.button_OK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "USBSettingForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Setting USB";
			this.Load += new System.EventHandler(this.USBSettingForm_Load);
			this.ResumeLayout(false);
		}
	}
}
