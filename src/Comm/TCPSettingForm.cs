/*
 * Lets a user enter one TCP address and port and, when MultiSelect is on, keep a checked list of
 * address and port pairs. The caller sets Address, Port, PortList, AddressList and the flags
 * before showing the form, and the Load handler copies them into the controls. OK validates the
 * typed entry, writes Address and Port back, rebuilds AddressList from the list view rows and sets
 * DialogResult. A hashtable keyed by "address:port" mirrors the rows: Add uses it to skip
 * duplicates, and Delete and Clear keep it in step with the rows. Keystrokes are filtered so the
 * address box takes only IP characters unless non-IP names are allowed, and the port box takes
 * only digits up to 65535.
 */
using System;
using System.Net;
using System.Drawing;
using System.Linq;
using System.Globalization;
using System.Collections;
using System.Windows.Forms;

namespace BarcodePrinter_API.Comm
{
    /// <summary>
    /// 設定フォーム
    /// </summary>
    internal partial class TCPSettingForm : Form
    {
        #region field
        /// <summary>
        /// Kept within 0 to 65535 by the Port setter.
        /// </summary>
        private int _port;                                            // クリアプリケーション用のポート番号．
        /// <summary>
        /// When not null, Load replaces the combo box's designer items, 2000 and 9100, with these
        /// values. Each value is range-checked by the setter.
        /// </summary>
        private int[] _portList = null;                               // クリアプリケーション用のポート番号リスト．
        private bool _supportNonIPAddress;                            // IPアドレス以外が利用できるかどうか．
        /// <summary>
        /// Created only in Load when MultiSelect is true. Add, Delete and Clear use it, and they
        /// act only on the list view, which Load hides when MultiSelect is false.
        /// </summary>
        private Hashtable _addressListTables;                         // ListViewに登録されたアドレスが重複する
                                                                      // かチェックするための，ハッシュテーブル．
        public TCPDialog.TCPListItem[] AddressList;                   // アドレスリスト．
        #endregion

        #region property
        public string MessageBoxCaption { get; set; }                                // メッセージボックスのキャプション．

        /// <summary>
        /// アドレス.
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// [プロパティ] - IPアドレス以外が設定可能（テキストボックスの表記を変更する）
        /// </summary>
        public bool SupportNonIPAddress {
            get { return _supportNonIPAddress; }
            // This setter writes to controls, so it works only after InitializeComponent has run.
            // The constructor keeps that order.
            set {
                _supportNonIPAddress = value;
                if (!value) {
                    listView_Address.Columns[0].Text = "IP Address";
                    label_Address.Text = "IP Address:";
                }
                else {
                    listView_Address.Columns[0].Text = "Address/Host Name";
                    label_Address.Text = "Address/Host Name:";
                }
            }
        }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int Port {
            get { return _port; }
            set {
                // 0 and 65535 are accepted. 65536 or -1 throw and leave the old value in place.
                if (0 <= value && value <= ushort.MaxValue)
                    _port = value;
                else
                    throw new BarcodePrinterIllegalArgumentException();
            }
        }
        /// <summary>
        /// ポート番号
        /// </summary>
        public int[] PortList {
            get { return _portList; }
            set {
                // A null list is allowed and means the designer's port items are kept.
                if (value != null) {
                    // Every entry is checked before assignment, so one bad value leaves the
                    // previous list unchanged.
                    foreach (int p in value) {
                        if (0 > p || p > ushort.MaxValue)
                            throw new BarcodePrinterIllegalArgumentException();
                    }
                }
                _portList = value;
            }
        }

        /// <summary>
        /// [プロパティ] - ポート設定を有効にする
        /// </summary>
        public bool EnablePort { get; set; }
        /// <summary>
        /// [プロパティ] - 複数プリンタを対象に設定可能（リストビューの表示を切り替える）
        /// </summary>
        public bool MultiSelect { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TCPSettingForm() {
            InitializeComponent();

            MessageBoxCaption = "";
            MultiSelect = true;
            EnablePort = true;
            // Sets the address column and label to their IP-only wording.
            SupportNonIPAddress = false;

            // Reset goes through the Port setter, so TCPConnection.DefaultPort must fall within 0
            // to 65535 or construction throws.
            Reset();
        }
        #endregion

        #region メソッド

        /// <summary>
        /// リストビューのアイテムのチェック状態を設定する．
        /// </summary>
        /// <param name="isCheck">チェック状態</param>
        private void SetListViewItemCheck(bool isCheck) {
            ListViewItem item;

            // BeginUpdate and EndUpdate stop the list from redrawing for each row. With no rows
            // selected, the loop does nothing.
            listView_Address.BeginUpdate();
            ListView.SelectedListViewItemCollection selectedItems = listView_Address.SelectedItems;
            for (int i = selectedItems.Count; i != 0; ) {
                i--;
                item = selectedItems[i];
                item.Checked = isCheck;
            }
            listView_Address.EndUpdate();
        }

        /// <summary>
        /// リストビューのすべてのアイテムのチェック状態を設定する．
        /// </summary>
        /// <param name="isCheck">チェック状態</param>
        private void SetListViewItemCheckAll(bool isCheck) {
            ListViewItem item;
            int i;
            
            // The loop counts down from the last row to row 0. With 3 rows it visits 2, 1 and 0,
            // and with none it ends at once.
            i = listView_Address.Items.Count;

            listView_Address.BeginUpdate();
            while (i != 0) {
                i--;
                item = listView_Address.Items[i];
                item.Checked = isCheck;
            }
            listView_Address.EndUpdate();
        }

        /// <summary>
        /// 設定を初期化する．
        /// </summary>
        public void Reset() {    
            Address = TCPConnection.DefaultAddress;
            // With AddressList null, Load starts the list view empty.
            AddressList = null;
            Port = TCPConnection.DefaultPort;
        }
        #endregion
        #region イベントハンドラ
        /// <summary>
        /// 読み込み処理．
        /// </summary>
        private void TCPSettingForm_Load(object sender, EventArgs e) {
            try {
                ipAddressControl.Text = Address;

                // The invariant culture keeps the digits plain. The N0 FormatString applies only
                // to list items, not to this Text.
                comboBox_Port.Text = Port.ToString(CultureInfo.InvariantCulture);
                comboBox_Port.Enabled = EnablePort;

                if (PortList != null) {
                    comboBox_Port.BeginUpdate();
                    comboBox_Port.Items.Clear();
                    foreach (int n in PortList) {
                        // The setter has already limited every value to 0 through 65535, so the
                        // ushort cast leaves the value as it is.
                        comboBox_Port.Items.Add(((ushort)n).ToString(CultureInfo.InvariantCulture));
                    }
                    comboBox_Port.EndUpdate();
                }

                if (MultiSelect) {
                    // The table is rebuilt on each load, so rows from an earlier showing of the
                    // form are not counted as duplicates.
                    _addressListTables = new Hashtable();
                    if (AddressList != null) {
                        ListViewItem item;
                        string key;
                        
                        listView_Address.BeginUpdate();
                        int i;
                        for (i = 0; i < AddressList.Count(); i++ ) {
                            // The key is the address plus ":" plus the port in invariant digits,
                            // the same form Add and Delete build. A lookup matches only when both
                            // strings agree exactly. A repeated pair is dropped, as Add drops it.
                            key = AddressList[i].Address + ":" + AddressList[i].Port.ToString(CultureInfo.InvariantCulture);
                            if (_addressListTables.ContainsKey(key))
                                continue;

                            item = new ListViewItem();
                            item.Text = AddressList[i].Address;
                            // Each row keeps its caller-given check state, while rows added later
                            // through Add start checked.
                            item.Checked = AddressList[i].Checked;
                            item.SubItems.Add(AddressList[i].Port.ToString(CultureInfo.InvariantCulture));

                            listView_Address.Items.Add(item);
                            _addressListTables.Add(key, item);
                        }
                        listView_Address.EndUpdate();
                    
                    }
                }
                else {
                    // Single-entry layout: the list is hidden and the panel moves to the top of
                    // the form.
                    Size formSize = this.Size;
                    Point panelLocation = panel1.Location;

                    listView_Address.Visible = false;

                    // The height shrinks by the panel's old Y offset. With the designer value of
                    // 192, the form becomes 192 pixels shorter, which removes the space the list
                    // used.
                    formSize.Height -= panelLocation.Y;
                    panelLocation.Y = 0;
                    panel1.Location = panelLocation;

                    this.Size = formSize;

                    // The Add button is hidden, so _addressListTables, which stays null in this
                    // mode, is never used by Add.
                    button_Add.Visible = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// IPアドレス入力のときのキー入力イベント．
        /// </summary>
        private void ipAddressControl_KeyPress(object sender, KeyPressEventArgs e) {
            // The filter acts per key only, so a string such as "1.2.3" can still be typed. The OK
            // and Add handlers catch it when IPAddress.Parse fails.
            if (!SupportNonIPAddress) {
                // IPアドレスをサポート．
                if (char.IsDigit(e.KeyChar) ||
                    (':' == e.KeyChar) ||
                    ('.' == e.KeyChar) ||
                    ('%' == e.KeyChar) ||       // '%'を追加（IPv6アドレスの一部に'%'が含まれるため）
                    ('a' <= e.KeyChar && e.KeyChar <= 'f') ||
                    ('A' <= e.KeyChar && e.KeyChar <= 'F')) {
                    // IPアドレス形式で使用される文字．
                    e.Handled = false;
                }
                else if (char.IsControl(e.KeyChar)) {
                    // Control characters such as backspace and the Ctrl+V paste character are
                    // allowed, so pasted text bypasses this filter.
                    e.Handled = false;
                }
                else {
                    e.Handled = true;
                }
            }
            else {
                // With non-IP names allowed, every key goes through, so host names with any
                // characters can be typed.
                e.Handled = false;
            }
        }

        /// <summary>
        /// ポート番号入力のときのキー入力イベント．
        /// </summary>
        private void comboBox_Port_KeyPress(object sender, KeyPressEventArgs e) {
            if (char.IsDigit(e.KeyChar)) {
                ComboBox comboBox = (sender as ComboBox);
                string text = comboBox.Text;

                // This builds the text that would exist after the key: the selected text is
                // replaced by the typed digit. With "910" and the caret at the end, typing 0 gives
                // "9100", which is accepted. With "65535" and the caret at the end, typing 9 gives
                // "655359", which is refused.
                text = text.Remove(comboBox.SelectionStart, comboBox.SelectionLength);
                text = text.Insert(comboBox.SelectionStart, e.KeyChar.ToString(CultureInfo.InvariantCulture));

                // Text that is not a number, such as pasted letters or too many digits, refuses
                // the key.
                int port;
                // NumberStyles.None rejects signs, spaces and separators, so only plain digits up
                // to 65535 are accepted.
                if (int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out port) && port <= ushort.MaxValue)
                    e.Handled = false;
                else
                    e.Handled = true;
            }
            else if (char.IsControl(e.KeyChar)) {
                e.Handled = false;
            }
            else {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 追加ボタンのクリックイベント．
        /// </summary>
        private void button_Add_Click(object sender, EventArgs e)
        {
            IPAddress ipAddress = IPAddress.None;
            try {
                // Parse throws for text that is not an IPv4 or IPv6 literal. When non-IP names are
                // allowed, the catch falls through and ipAddress stays IPAddress.None.
                ipAddress = IPAddress.Parse(ipAddressControl.Text);
            }
            catch {
                // IPv4or6形式ではない．
                if (!SupportNonIPAddress) {
                    MessageBox.Show("Only IPv4 or IPv6 supported, please input again.",
                        MessageBoxCaption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1
                    );
                    ipAddressControl.Focus();
                    return;
                }
            }

            try {
                // Convert.ToInt32 with base 10 throws on empty or non-digit text and on overflow.
                // Those cases go to the same catch as an out-of-range value.
                int port = Convert.ToInt32(comboBox_Port.Text, 10);
                if (0 > port || port > ushort.MaxValue)
                {
                    throw new Exception();
                }
            }
            catch {
                MessageBox.Show(string.Format("The range of the port is 0-{0}, please input again.", ushort.MaxValue),
                    MessageBoxCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1
                );
                comboBox_Port.Focus();
                return;
            }

            if (!IPAddress.None.Equals(ipAddress)) {
                // The box shows the string that TCPConnection.IPAddressNonTransitional returns, so
                // the row key is built from that string and not from the raw input.
                ipAddressControl.Text = TCPConnection.IPAddressNonTransitional(true, ipAddress);
            }
            // The port is written back without leading zeros, so "09100" and "9100" give one key.
            comboBox_Port.Text = Convert.ToInt32(comboBox_Port.Text, 10).ToString(CultureInfo.InvariantCulture);
            string key = ipAddressControl.Text + ":" + comboBox_Port.Text;

            // A pair that is already listed is skipped without a message, and its existing check
            // state is kept.
            if (_addressListTables.ContainsKey(key)) {
                // key はリストビューに追加済み．
                return;
            }

            ListViewItem item = new ListViewItem();
            item.Checked = true;
            item.Text = ipAddressControl.Text;
            item.SubItems.Add(comboBox_Port.Text);

            listView_Address.Items.Add(item);

            // The same ListViewItem is stored as the value, and Delete removes it by rebuilding
            // the key from the row's two texts.
            _addressListTables.Add(key, item);
        }

        /// <summary>
        /// OKボタンのクリックイベント．
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e) {
            // This repeats the checks in button_Add_Click, so the typed entry is validated even
            // when Add was never pressed.
            IPAddress ipAddress = IPAddress.None;
            try {
                ipAddress = IPAddress.Parse(ipAddressControl.Text);
            }
            catch {
                // IPv4or6形式ではない．
                if (!SupportNonIPAddress) {
                    MessageBox.Show("Only IPv4 or IPv6 supported, please input again.",
                        MessageBoxCaption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1
                    );
                    ipAddressControl.Focus();
                    return;
                }
            }

            try {
                int port = Convert.ToInt32(comboBox_Port.Text, 10);
                if (0 > port || port > ushort.MaxValue) {
                    throw new Exception();
                }
            }
            catch {
                MessageBox.Show(string.Format("The range of the port is 0-{0}, please input again.", ushort.MaxValue),
                    MessageBoxCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1
                );
                comboBox_Port.Focus();
                return;
            }

            if (!IPAddress.None.Equals(ipAddress)) {
                ipAddressControl.Text = TCPConnection.IPAddressNonTransitional(true, ipAddress);
            }

            // Address and Port come from the input boxes, not from any list row.
            Address = ipAddressControl.Text;
            Port = Convert.ToInt32(comboBox_Port.Text, 10);

            // Array.Resize creates the array when AddressList is null. When the list view is
            // hidden and empty, the result is a zero-length array.
            Array.Resize(ref AddressList, listView_Address.Items.Count);
            // The list view sorts ascending by address text, so AddressList comes back in that
            // order, not in the order rows were added.
            for (int i = 0; i < listView_Address.Items.Count; i++) {
                // Every slot gets a new object, so the caller's earlier TCPListItem objects are
                // not updated.
                AddressList[i] = new TCPDialog.TCPListItem();
                AddressList[i].Address = listView_Address.Items[i].Text;
                AddressList[i].Checked = listView_Address.Items[i].Checked;
                // Row ports were written as plain digits by Load or Add, so they parse back with
                // base 10.
                AddressList[i].Port = Convert.ToInt32(listView_Address.Items[i].SubItems[1].Text, 10);
            }

            // Setting DialogResult on a form shown with ShowDialog closes it. The validation
            // failures above return first, so the form stays open after an error.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// キャンセルボタンのクリックイベント．
        /// </summary>
        private void button_Cancel_Click(object sender, EventArgs e) {
            // No properties are written, so Address, Port and AddressList keep the values they had
            // before the form was shown.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// 選択アイテムをチェック
        /// </summary>
        private void checkToolStripMenuItem_Click(object sender, EventArgs e) {
            SetListViewItemCheck(true);
        }

        /// <summary>
        /// 全てチェック
        /// </summary>
        private void checkAllToolStripMenuItem_Click(object sender, EventArgs e) {
            SetListViewItemCheckAll(true);
        }

        /// <summary>
        /// 選択アイテムのチェックを外す
        /// </summary>
        private void uncheckToolStripMenuItem_Click(object sender, EventArgs e) {
            SetListViewItemCheck(false);
        }

        /// <summary>
        /// 全て解除
        /// </summary>
        private void uncheckAllToolStripMenuItem_Click(object sender, EventArgs e) {
            SetListViewItemCheckAll(false);
        }

        /// <summary>
        /// 選択アイテムを削除
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e) {
            ListViewItem item;
            string key;

            listView_Address.BeginUpdate();
            ListView.SelectedIndexCollection selectedIndices = listView_Address.SelectedIndices;
            // The count is taken once and the first selected index is removed each time, because
            // SelectedIndices shrinks and renumbers after every RemoveAt. With rows 2 and 5
            // selected, the first pass removes 2, and then the old row 5 appears as selectedIndices[0] = 4.
            for (int i = selectedIndices.Count; i != 0; ) {
                item = listView_Address.Items[selectedIndices[0]];
                // This rebuilds the same address and port text that Load and Add used as the key,
                // so the matching hashtable entry is removed.
                key = item.Text + ":" + item.SubItems[1].Text;
                _addressListTables.Remove(key);
                listView_Address.Items.RemoveAt(selectedIndices[0]);
                i--;
            }
            listView_Address.EndUpdate();
        }

        /// <summary>
        /// 全て削除
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e) {
            // Any answer other than No, which here can only be Yes, clears both the rows and the
            // table together.
            if (DialogResult.No == MessageBox.Show("Are you sure to clear list?",
                    MessageBoxCaption,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1
            ))
              return;

            listView_Address.Items.Clear();
            // Clearing the table as well as the rows lets pairs that were removed be added again.
            _addressListTables.Clear();
        }
        #endregion
    }
}
