/*
 * Modal Windows Forms dialog that edits one mail filter: a filter name, condition A and optional
 * conditions B and C, each testing a header name or the mail body (index 0 of every name list)
 * against a value, plus a combination code that joins them. A caller fills the dialog through its
 * properties, setting ExtendHeaderNameList before the HeaderName setters so that added names can
 * be selected. While IsInitProc is true, the B and C handlers leave enable states and the
 * combination list to IsUseB, IsUseC and Combination. Event handlers keep each group consistent:
 * the mail body forbids not-contain, not-contain disables the value side, and case-insensitive
 * matching and regex exclude each other. okButton_Click checks the groups in order, appends typed
 * header names to the shared list and sets IsOKButtonClicked before closing, while the Delete-key
 * handlers remove added names from that list at once.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Text;

namespace com.ZensaRo.MailCheckIt
{
	/// <summary>
	/// The dialog reports acceptance through IsOKButtonClicked, not through a DialogResult on
	/// okButton; only the cancel button carries DialogResult.Cancel, and it is also the form's
	/// CancelButton, so Escape closes the dialog with the flag still false.
	/// </summary>
	internal class FilterInputDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Label nameLabelA;
		private System.Windows.Forms.ComboBox nameComboBoxA;
		private System.Windows.Forms.CheckBox notContainCheckBoxA;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox filterNameTextBox;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox notContainCheckBoxB;
		private System.Windows.Forms.Label nameLabelB;
		private System.Windows.Forms.ComboBox nameComboBoxB;
		private System.Windows.Forms.CheckBox useCheckBoxB;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox useCheckBoxC;
		private System.Windows.Forms.CheckBox notContainCheckBoxC;
		private System.Windows.Forms.Label nameLabelC;
		private System.Windows.Forms.ComboBox nameComboBoxC;
		private System.Windows.Forms.ComboBox conditionComboBoxA;
		private System.Windows.Forms.TextBox valueTextBoxA;
		private System.Windows.Forms.Label isLabelA;
		private System.Windows.Forms.Label valueLabelA;
		private System.Windows.Forms.Label conditionLabelA;
		private System.Windows.Forms.CheckBox equationCheckBoxA;
		private System.Windows.Forms.CheckBox regexCheckBoxA;
		private System.Windows.Forms.Label isLabelB;
		private System.Windows.Forms.Label valueLabelB;
		private System.Windows.Forms.CheckBox regexCheckBoxB;
		private System.Windows.Forms.ComboBox conditionComboBoxB;
		private System.Windows.Forms.Label conditionLabelB;
		private System.Windows.Forms.CheckBox equationCheckBoxB;
		private System.Windows.Forms.TextBox valueTextBoxB;
		private System.Windows.Forms.Label isLabelC;
		private System.Windows.Forms.Label valueLabelC;
		private System.Windows.Forms.CheckBox regexCheckBoxC;
		private System.Windows.Forms.ComboBox conditionComboBoxC;
		private System.Windows.Forms.Label conditionLabelC;
		private System.Windows.Forms.CheckBox equationCheckBoxC;
		private System.Windows.Forms.TextBox valueTextBoxC;
		private System.Windows.Forms.ComboBox combiComboBox;
		private System.Windows.Forms.Label filterNameLabel;
		/// <summary>
		/// As the first entry of HEADER_NAMES this sits at index 0 of every name box, so the
		/// handlers and okButton_Click test SelectedIndex == 0 to recognise the mail body rather
		/// than comparing text.
		/// </summary>
		internal static readonly string 	CONTENT_FILTER_NAME = "※メール本文※";
		/// <summary>
		/// The constructor adds these to all three name boxes and records their count in
		/// nameComboItemCount*; names from extendHeaderNameList are appended after them, so an
		/// index at or past that count marks an added name.
		/// </summary>
		internal static readonly string[] 	HEADER_NAMES = 
		{
			CONTENT_FILTER_NAME, "Subject", "From", "To", "Cc", "Bcc", "Return-Path", "Received", "Date", "MIME-Version", "Content-Type",
			"Content-Transfer-Encoding", "Message-Id", "Reply-To", "In-Reply-To", "Sender", "Precedence", "Errors-To", "Content-Length",
			"Organization", "Status", "X-Mailer", "X-AntiVirus", "X-MIME-Autoconverted", "X-Originating-IP" };
		/// <summary>
		/// The index into this array is the condition code read and written by ConditionA,
		/// ConditionB and ConditionC. The order matters because the mail body and regex checks in
		/// okButton_Click accept only codes 0 and 1.
		/// </summary>
		internal static readonly string[] 	CONDITION_TEXTS = { "を含む", "を含まない", "と一致する", "と一致しない", "で始まる", "で終わる" };
		/// <summary>
		/// The index into each combination set is added to a base in Combination: 10 for this set,
		/// 20 for the A/C set and 30 for the A/B/C set, so "A または B" is 11.
		/// </summary>
		internal static readonly string[] 	COMBINATION_AB_TEXTS = { "A かつ B", "A または B" };
		internal static readonly string[]	COMBINATION_AC_TEXTS = { "A かつ C", "A または C" };
		/// <summary>
		/// Four entries, so codes 30 to 33 are valid; "(A かつ B) または C" is 31.
		/// </summary>
		internal static readonly string[]	COMBINATION_ABC_TEXTS = { "A かつ B かつ C", "(A かつ B) または C", "(A または B) かつ C", "A または B または C" };

		/// <summary>
		/// Held by reference, not copied: okButton_Click adds typed names to it and the Delete-key
		/// handlers remove names from it, so the caller sees those changes. A removal happens at
		/// the key press, even if the dialog is cancelled afterwards.
		/// </summary>
		private System.Collections.ArrayList 	extendHeaderNameList;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set to true only on the last line of okButton_Click, after every check has passed.
		/// </summary>
		private bool 		isOKButtonClicked = false;
		/// <summary>
		/// Last SelectedIndex seen by each name box's change handler; the Delete-key handlers use
		/// it to choose the item to remove.
		/// </summary>
		private int 		nameComboSelectedIndexA;
		private int 		nameComboSelectedIndexB;
		private int 		nameComboSelectedIndexC;
		/// <summary>
		/// Built-in item count of each name box, captured in the constructor before
		/// SetExtendHeaderName can append anything.
		/// </summary>
		private int 		nameComboItemCountA;
		private int 		nameComboItemCountB;
		private int 		nameComboItemCountC;
		/// <summary>
		/// Set on every selection change and cleared by the next key other than Delete, so the
		/// enable logic in the KeyDown handlers runs once per selection.
		/// </summary>
		private bool 		isItemChangedA = false;
		private bool 		isItemChangedB = false;
		private bool 		isItemChangedC = false;
		/// <summary>
		/// Names that the new filter name must not equal; it starts empty, so the duplicate check
		/// passes if FilterNameList is never set.
		/// </summary>
		private ArrayList 	filterNameList = new ArrayList();
		/// <summary>
		/// Starts true. While it is true, the B and C setters and handlers skip their Enabled
		/// updates and the combination rebuild; group A's handlers ignore it.
		/// </summary>
		internal bool 		isInitProc = true;
		private System.Windows.Forms.Label combiLabel;

		internal bool IsOKButtonClicked
		{
			get { return isOKButtonClicked; }
		}

		internal bool IsInitProc
		{
			get { return isInitProc; }
			set { isInitProc = value; }
		}

		internal System.Collections.ArrayList FilterNameList
		{
			set { filterNameList = value; }
		}

		internal string FilterName
		{
			get { return filterNameTextBox.Text; }
			set { filterNameTextBox.Text = value; }
		}

		/// <summary>
		/// Returns the selected list item, or the typed text when nothing is selected.
		/// </summary>
		internal string HeaderNameA
		{
			get
			{
				if (nameComboBoxA.SelectedIndex > -1)
				{
					return nameComboBoxA.Items[nameComboBoxA.SelectedIndex].ToString();
				}
				else
				{
					return nameComboBoxA.Text;
				}
			}

			// A name that is not in the list is shown as free text with no selection. The getter
			// then returns the Text, and okButton_Click adds it to the shared
			// extendHeaderNameList.
			set
			{
				// IndexOf matches by Equals, so the match is exact and case-sensitive: "subject"
				// does not find "Subject" and is shown as free text.
				int i = nameComboBoxA.Items.IndexOf(value);

				if (i > -1)
				{
					nameComboBoxA.SelectedIndex = i;
				}
				else
				{
					// Clearing the selection fires nameComboBoxA_SelectedIndexChanged with -1,
					// which records -1 and enables the not-contain box before the text is set.
					nameComboBoxA.SelectedIndex = -1;
					nameComboBoxA.Text = value;
				}
			}
		}

		internal bool IsNotContainNameA
		{
			get { return notContainCheckBoxA.Checked; }
			set { notContainCheckBoxA.Checked = value; }
		}

		internal string HeaderValueA
		{
			get { return valueTextBoxA.Text; }
			set { valueTextBoxA.Text = value; }
		}

		/// <summary>
		/// Condition A ignores isInitProc, unlike B and C. A is always in use, so its Enabled flags
		/// are set at once.
		/// </summary>
		internal bool IsEquationA
		{
			get { return equationCheckBoxA.Checked; }
			set
			{
				// Case-insensitive matching and regex are mutually exclusive. Checking one
				// disables the other, and "not contain" disables both.
				equationCheckBoxA.Checked = value;

				// The Enabled flags read notContainCheckBoxA.Checked, so IsNotContainNameA should
				// be set first if the flags are to match the loaded state.
				if (notContainCheckBoxA.Checked == true)
				{
					equationCheckBoxA.Enabled = false;
					regexCheckBoxA.Enabled = false;
				}
				else
				{
					equationCheckBoxA.Enabled = true;
					regexCheckBoxA.Enabled = !value;
				}
			}
		}

		internal bool IsRegexA
		{
			get { return regexCheckBoxA.Checked; }
			set
			{
				// Checking regex here fires regexCheckBoxA_CheckedChanged, which clears the case
				// box; so when a loader sets both IsEquationA and IsRegexA to true, only the one
				// set last stays checked.
				regexCheckBoxA.Checked = value;

				if (notContainCheckBoxA.Checked == true)
				{
					regexCheckBoxA.Enabled = false;
					equationCheckBoxA.Enabled = false;
				}
				else
				{
					regexCheckBoxA.Enabled = true;
					equationCheckBoxA.Enabled = !value;
				}
			}
		}

		internal int ConditionA
		{
			// The setter accepts -1 to 5 only; -1 clears the selection and any other value outside
			// that range throws.
			get { return conditionComboBoxA.SelectedIndex; }
			set { conditionComboBoxA.SelectedIndex = value; }
		}

		/// <summary>
		/// Setting the same value the box already has fires no CheckedChanged, so IsUseB = false on
		/// a fresh dialog leaves B's controls as the designer disabled them.
		/// </summary>
		internal bool IsUseB
		{
			get { return useCheckBoxB.Checked; }
			set	{ useCheckBoxB.Checked = value; }
		}

		internal string HeaderNameB
		{
			get
			{
				if (nameComboBoxB.SelectedIndex > -1)
				{
					return nameComboBoxB.Items[nameComboBoxB.SelectedIndex].ToString();
				}
				else
				{
					return nameComboBoxB.Text;
				}
			}

			set
			{
				int i = nameComboBoxB.Items.IndexOf(value);

				if (i > -1)
				{
					nameComboBoxB.SelectedIndex = i;
				}
				else
				{
					nameComboBoxB.SelectedIndex = -1;
					nameComboBoxB.Text = value;
				}
			}
		}

		internal bool IsNotContainNameB
		{
			get { return notContainCheckBoxB.Checked; }
			set { notContainCheckBoxB.Checked = value; }
		}

		internal string HeaderValueB
		{
			get { return valueTextBoxB.Text; }
			set { valueTextBoxB.Text = value; }
		}

		internal bool IsEquationB
		{
			get { return equationCheckBoxB.Checked; }
			set
			{
				equationCheckBoxB.Checked = value;

				// During initialisation, Enabled is left for the use-check-box handler, because B
				// may not be in use.
				if (isInitProc == false)
				{
					if (notContainCheckBoxB.Checked == true)
					{
						equationCheckBoxB.Enabled = false;
						regexCheckBoxB.Enabled = false;
					}
					else
					{
						equationCheckBoxB.Enabled = true;
						regexCheckBoxB.Enabled = !value;
					}
				}
			}
		}

		internal bool IsRegexB
		{
			get { return regexCheckBoxB.Checked; }
			set
			{
				// While isInitProc is true, regexCheckBoxB_CheckedChanged does nothing, so a
				// loader can leave both the case box and the regex box checked here.
				regexCheckBoxB.Checked = value;

				if (isInitProc == false)
				{
					if (notContainCheckBoxB.Checked == true)
					{
						regexCheckBoxB.Enabled = false;
						equationCheckBoxB.Enabled = false;
					}
					else
					{
						regexCheckBoxB.Enabled = true;
						equationCheckBoxB.Enabled = !value;
					}
				}
			}
		}

		/// <summary>
		/// Moving nameComboBoxB to index 0 resets this to 0, so a condition set before a change to
		/// the body entry is overwritten.
		/// </summary>
		internal int ConditionB
		{
			get { return conditionComboBoxB.SelectedIndex; }
			set { conditionComboBoxB.SelectedIndex = value; }
		}

		internal bool IsUseC
		{
			get { return useCheckBoxC.Checked; }
			set	{ useCheckBoxC.Checked = value; }
		}

		internal string HeaderNameC
		{
			get
			{
				if (nameComboBoxC.SelectedIndex > -1)
				{
					return nameComboBoxC.Items[nameComboBoxC.SelectedIndex].ToString();
				}
				else
				{
					return nameComboBoxC.Text;
				}
			}

			set
			{
				int i = nameComboBoxC.Items.IndexOf(value);

				if (i > -1)
				{
					nameComboBoxC.SelectedIndex = i;
				}
				else
				{
					nameComboBoxC.SelectedIndex = -1;
					nameComboBoxC.Text = value;
				}
			}
		}

		internal bool IsNotContainNameC
		{
			get { return notContainCheckBoxC.Checked; }
			set { notContainCheckBoxC.Checked = value; }
		}

		internal string HeaderValueC
		{
			get { return valueTextBoxC.Text; }
			set { valueTextBoxC.Text = value; }
		}

		internal bool IsEquationC
		{
			get { return equationCheckBoxC.Checked; }
			set
			{
				equationCheckBoxC.Checked = value;

				if (isInitProc == false)
				{
					if (notContainCheckBoxC.Checked == true)
					{
						equationCheckBoxC.Enabled = false;
						regexCheckBoxC.Enabled = false;
					}
					else
					{
						equationCheckBoxC.Enabled = true;
						regexCheckBoxC.Enabled = !value;
					}
				}
			}
		}

		internal bool IsRegexC
		{
			get { return regexCheckBoxC.Checked; }
			set
			{
				regexCheckBoxC.Checked = value;

				if (isInitProc == false)
				{
					if (notContainCheckBoxC.Checked == true)
					{
						regexCheckBoxC.Enabled = false;
						equationCheckBoxC.Enabled = false;
					}
					else
					{
						regexCheckBoxC.Enabled = true;
						equationCheckBoxC.Enabled = !value;
					}
				}
			}
		}

		internal int ConditionC
		{
			get { return conditionComboBoxC.SelectedIndex; }
			set { conditionComboBoxC.SelectedIndex = value; }
		}

		/// <summary>
		/// The value is encoded as the combination code plus the index within its text set: 0 means
		/// A alone, 10 or more is A with B, 20 or more is A with C, and 30 or more is A, B and C.
		/// For example, "(A または B) かつ C" is 30 + 2 = 32.
		/// </summary>
		internal int Combination
		{
			get
			{
				// The base is taken from the current use boxes, not from a stored code. For
				// example, with B and C both checked and "A または B または C" selected, the result is 3
				// + 30 = 33; with only C checked and index 1, it is 21.
				if (useCheckBoxB.Checked == true)
				{
					if (useCheckBoxC.Checked == true)
					{
						return combiComboBox.SelectedIndex + 30;
					}
					else
					{
						return combiComboBox.SelectedIndex + 10;
					}
				}
				else if (useCheckBoxC.Checked == true)
				{
					return combiComboBox.SelectedIndex + 20;
				}
				else
				{
					return 0;
				}
			}

			set
			{
				// Codes outside 0, 10–19, 20–29 and 30–39 leave the combo box empty with its
				// Enabled state unchanged. An index past the chosen text set throws.
				combiComboBox.Items.Clear();

				if (value == 0)
				{
					combiComboBox.Enabled = false;
					combiLabel.Enabled = false;
				}
				else if (value >= 10 && value <= 19)
				{
					combiComboBox.Enabled = true;
					combiLabel.Enabled = true;
					combiComboBox.Items.AddRange(COMBINATION_AB_TEXTS);
					combiComboBox.SelectedIndex = value - 10;
				}
				else if (value >= 20 && value <= 29)
				{
					combiComboBox.Enabled = true;
					combiLabel.Enabled = true;
					combiComboBox.Items.AddRange(COMBINATION_AC_TEXTS);
					combiComboBox.SelectedIndex = value - 20;
				}
				else if(value >= 30 && value <= 39)
				{
					combiComboBox.Enabled = true;
					combiLabel.Enabled = true;
					combiComboBox.Items.AddRange(COMBINATION_ABC_TEXTS);
					combiComboBox.SelectedIndex = value - 30;
				}
			}
		}

		/// <summary>
		/// Each assignment appends the list's names to all three boxes again, so the list is meant
		/// to be set once. It has to come before the HeaderName setters: with the list ["X-Spam"]
		/// already set, HeaderNameA = "X-Spam" selects index 25; set earlier, the name becomes free
		/// text with index -1.
		/// </summary>
		internal System.Collections.ArrayList ExtendHeaderNameList
		{
			set
			{
				extendHeaderNameList = value;
				SetExtendHeaderName();
			}
		}

		internal FilterInputDialog()
		{
			InitializeComponent();

			// Condition items are filled before the name boxes are selected because selecting
			// index 0 runs the name handlers, which set conditionComboBox*.SelectedIndex = 0 and
			// would throw on an empty list.
			conditionComboBoxA.Items.AddRange(CONDITION_TEXTS);
			conditionComboBoxB.Items.AddRange(CONDITION_TEXTS);
			conditionComboBoxC.Items.AddRange(CONDITION_TEXTS);
			nameComboBoxA.Items.AddRange(HEADER_NAMES);
			nameComboBoxB.Items.AddRange(HEADER_NAMES);
			nameComboBoxC.Items.AddRange(HEADER_NAMES);

			// Each assignment fires the matching SelectedIndexChanged handler. For A this disables
			// the not-contain box for the body; for B and C, isInitProc is still true, so only the
			// Checked state and condition are reset.
			nameComboBoxA.SelectedIndex = 0;
			nameComboBoxB.SelectedIndex = 0;
			nameComboBoxC.SelectedIndex = 0;
			conditionComboBoxA.SelectedIndex = 0;
			conditionComboBoxB.SelectedIndex = 0;
			conditionComboBoxC.SelectedIndex = 0;
			// These copies track the last selection; typed text leaves them as they were, so the
			// checks read SelectedIndex. The item counts record the built-in size before any added
			// names arrive.
			nameComboSelectedIndexA = 0;
			nameComboSelectedIndexB = 0;
			nameComboSelectedIndexC = 0;
			// With HEADER_NAMES alone, each count is 25.
			nameComboItemCountA = nameComboBoxA.Items.Count;
			nameComboItemCountB = nameComboBoxB.Items.Count;
			nameComboItemCountC = nameComboBoxC.Items.Count;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.conditionComboBoxA = new System.Windows.Forms.ComboBox();
			this.valueTextBoxA = new System.Windows.Forms.TextBox();
			this.isLabelA = new System.Windows.Forms.Label();
			this.valueLabelA = new System.Windows.Forms.Label();
			this.nameLabelA = new System.Windows.Forms.Label();
			this.nameComboBoxA = new System.Windows.Forms.ComboBox();
			this.filterNameLabel = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.conditionLabelA = new System.Windows.Forms.Label();
			this.equationCheckBoxA = new System.Windows.Forms.CheckBox();
			this.notContainCheckBoxA = new System.Windows.Forms.CheckBox();
			this.regexCheckBoxA = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.filterNameTextBox = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.useCheckBoxB = new System.Windows.Forms.CheckBox();
			this.notContainCheckBoxB = new System.Windows.Forms.CheckBox();
			this.isLabelB = new System.Windows.Forms.Label();
			this.valueLabelB = new System.Windows.Forms.Label();
			this.nameLabelB = new System.Windows.Forms.Label();
			this.nameComboBoxB = new System.Windows.Forms.ComboBox();
			this.regexCheckBoxB = new System.Windows.Forms.CheckBox();
			this.conditionComboBoxB = new System.Windows.Forms.ComboBox();
			this.conditionLabelB = new System.Windows.Forms.Label();
			this.equationCheckBoxB = new System.Windows.Forms.CheckBox();
			this.valueTextBoxB = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.useCheckBoxC = new System.Windows.Forms.CheckBox();
			this.notContainCheckBoxC = new System.Windows.Forms.CheckBox();
			this.isLabelC = new System.Windows.Forms.Label();
			this.valueLabelC = new System.Windows.Forms.Label();
			this.nameLabelC = new System.Windows.Forms.Label();
			this.nameComboBoxC = new System.Windows.Forms.ComboBox();
			this.regexCheckBoxC = new System.Windows.Forms.CheckBox();
			this.conditionComboBoxC = new System.Windows.Forms.ComboBox();
			this.conditionLabelC = new System.Windows.Forms.Label();
			this.equationCheckBoxC = new System.Windows.Forms.CheckBox();
			this.valueTextBoxC = new System.Windows.Forms.TextBox();
			this.combiLabel = new System.Windows.Forms.Label();
			this.combiComboBox = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// conditionComboBoxA
			// 
			this.conditionComboBoxA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.conditionComboBoxA.Location = new System.Drawing.Point(368, 32);
			this.conditionComboBoxA.Name = "conditionComboBoxA";
			this.conditionComboBoxA.Size = new System.Drawing.Size(104, 20);
			this.conditionComboBoxA.TabIndex = 9;
			// 
			// valueTextBoxA
			// 
			this.valueTextBoxA.Location = new System.Drawing.Point(200, 32);
			this.valueTextBoxA.Name = "valueTextBoxA";
			this.valueTextBoxA.Size = new System.Drawing.Size(160, 19);
			this.valueTextBoxA.TabIndex = 6;
			this.valueTextBoxA.Text = "";
			// 
			// isLabelA
			// 
			this.isLabelA.Location = new System.Drawing.Point(176, 36);
			this.isLabelA.Name = "isLabelA";
			this.isLabelA.Size = new System.Drawing.Size(16, 16);
			this.isLabelA.TabIndex = 4;
			this.isLabelA.Text = "が";
			// 
			// valueLabelA
			// 
			this.valueLabelA.Location = new System.Drawing.Point(200, 16);
			this.valueLabelA.Name = "valueLabelA";
			this.valueLabelA.Size = new System.Drawing.Size(64, 16);
			this.valueLabelA.TabIndex = 5;
			this.valueLabelA.Text = "ヘッダー値";
			// 
			// nameLabelA
			// 
			this.nameLabelA.Location = new System.Drawing.Point(24, 16);
			this.nameLabelA.Name = "nameLabelA";
			this.nameLabelA.Size = new System.Drawing.Size(72, 16);
			this.nameLabelA.TabIndex = 1;
			this.nameLabelA.Text = "ヘッダー名";
			// 
			// nameComboBoxA
			// 
			this.nameComboBoxA.Location = new System.Drawing.Point(24, 32);
			this.nameComboBoxA.Name = "nameComboBoxA";
			this.nameComboBoxA.Size = new System.Drawing.Size(144, 20);
			this.nameComboBoxA.TabIndex = 2;
			this.nameComboBoxA.KeyDown += new System.Windows.Forms.KeyEventHandler(this.nameComboBoxA_KeyDown);
			this.nameComboBoxA.SelectedIndexChanged += new System.EventHandler(this.nameComboBoxA_SelectedIndexChanged);
			// 
			// filterNameLabel
			// 
			this.filterNameLabel.Location = new System.Drawing.Point(8, 10);
			this.filterNameLabel.Name = "filterNameLabel";
			this.filterNameLabel.Size = new System.Drawing.Size(72, 16);
			this.filterNameLabel.TabIndex = 0;
			this.filterNameLabel.Text = "フィルタ名";
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(272, 432);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(96, 24);
			this.okButton.TabIndex = 35;
			this.okButton.Text = "確認(&O)";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(384, 432);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(96, 24);
			this.cancelButton.TabIndex = 36;
			this.cancelButton.Text = "キャンセル(&C)";
			// 
			// conditionLabelA
			// 
			this.conditionLabelA.Location = new System.Drawing.Point(368, 16);
			this.conditionLabelA.Name = "conditionLabelA";
			this.conditionLabelA.Size = new System.Drawing.Size(56, 16);
			this.conditionLabelA.TabIndex = 8;
			this.conditionLabelA.Text = "条件";
			// 
			// equationCheckBoxA
			// 
			this.equationCheckBoxA.Location = new System.Drawing.Point(208, 56);
			this.equationCheckBoxA.Name = "equationCheckBoxA";
			this.equationCheckBoxA.Size = new System.Drawing.Size(152, 16);
			this.equationCheckBoxA.TabIndex = 7;
			this.equationCheckBoxA.Text = "大文字小文字を同一視";
			this.equationCheckBoxA.CheckedChanged += new System.EventHandler(this.equationCheckBoxA_CheckedChanged);
			// 
			// notContainCheckBoxA
			// 
			this.notContainCheckBoxA.Location = new System.Drawing.Point(32, 56);
			this.notContainCheckBoxA.Name = "notContainCheckBoxA";
			this.notContainCheckBoxA.Size = new System.Drawing.Size(144, 16);
			this.notContainCheckBoxA.TabIndex = 3;
			this.notContainCheckBoxA.Text = "ヘッダー名を含まない";
			this.notContainCheckBoxA.CheckedChanged += new System.EventHandler(this.notContainCheckBoxA_CheckedChanged);
			// 
			// regexCheckBoxA
			// 
			this.regexCheckBoxA.Location = new System.Drawing.Point(208, 72);
			this.regexCheckBoxA.Name = "regexCheckBoxA";
			this.regexCheckBoxA.Size = new System.Drawing.Size(152, 16);
			this.regexCheckBoxA.TabIndex = 8;
			this.regexCheckBoxA.Text = "正規表現を使用する";
			this.regexCheckBoxA.CheckedChanged += new System.EventHandler(this.regexCheckBoxA_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.notContainCheckBoxA);
			this.groupBox1.Controls.Add(this.isLabelA);
			this.groupBox1.Controls.Add(this.valueLabelA);
			this.groupBox1.Controls.Add(this.nameLabelA);
			this.groupBox1.Controls.Add(this.nameComboBoxA);
			this.groupBox1.Controls.Add(this.regexCheckBoxA);
			this.groupBox1.Controls.Add(this.conditionComboBoxA);
			this.groupBox1.Controls.Add(this.conditionLabelA);
			this.groupBox1.Controls.Add(this.equationCheckBoxA);
			this.groupBox1.Controls.Add(this.valueTextBoxA);
			this.groupBox1.Location = new System.Drawing.Point(8, 32);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(480, 96);
			this.groupBox1.TabIndex = 23;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "条件A";
			// 
			// filterNameTextBox
			// 
			this.filterNameTextBox.Location = new System.Drawing.Point(88, 8);
			this.filterNameTextBox.Name = "filterNameTextBox";
			this.filterNameTextBox.Size = new System.Drawing.Size(392, 19);
			this.filterNameTextBox.TabIndex = 1;
			this.filterNameTextBox.Text = "";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.useCheckBoxB);
			this.groupBox2.Controls.Add(this.notContainCheckBoxB);
			this.groupBox2.Controls.Add(this.isLabelB);
			this.groupBox2.Controls.Add(this.valueLabelB);
			this.groupBox2.Controls.Add(this.nameLabelB);
			this.groupBox2.Controls.Add(this.nameComboBoxB);
			this.groupBox2.Controls.Add(this.regexCheckBoxB);
			this.groupBox2.Controls.Add(this.conditionComboBoxB);
			this.groupBox2.Controls.Add(this.conditionLabelB);
			this.groupBox2.Controls.Add(this.equationCheckBoxB);
			this.groupBox2.Controls.Add(this.valueTextBoxB);
			this.groupBox2.Location = new System.Drawing.Point(8, 136);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(480, 120);
			this.groupBox2.TabIndex = 24;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "条件B";
			// 
			// useCheckBoxB
			// 
			this.useCheckBoxB.Location = new System.Drawing.Point(8, 16);
			this.useCheckBoxB.Name = "useCheckBoxB";
			this.useCheckBoxB.Size = new System.Drawing.Size(464, 16);
			this.useCheckBoxB.TabIndex = 11;
			this.useCheckBoxB.Text = "条件Bを使用する";
			this.useCheckBoxB.CheckedChanged += new System.EventHandler(this.useCheckBoxB_CheckedChanged);
			// 
			// notContainCheckBoxB
			// 
			this.notContainCheckBoxB.Enabled = false;
			this.notContainCheckBoxB.Location = new System.Drawing.Point(32, 80);
			this.notContainCheckBoxB.Name = "notContainCheckBoxB";
			this.notContainCheckBoxB.Size = new System.Drawing.Size(144, 16);
			this.notContainCheckBoxB.TabIndex = 13;
			this.notContainCheckBoxB.Text = "ヘッダー名を含まない";
			this.notContainCheckBoxB.CheckedChanged += new System.EventHandler(this.notContainCheckBoxB_CheckedChanged);
			// 
			// isLabelB
			// 
			this.isLabelB.Location = new System.Drawing.Point(176, 60);
			this.isLabelB.Name = "isLabelB";
			this.isLabelB.Size = new System.Drawing.Size(16, 16);
			this.isLabelB.TabIndex = 4;
			this.isLabelB.Text = "が";
			// 
			// valueLabelB
			// 
			this.valueLabelB.Enabled = false;
			this.valueLabelB.Location = new System.Drawing.Point(200, 40);
			this.valueLabelB.Name = "valueLabelB";
			this.valueLabelB.Size = new System.Drawing.Size(64, 16);
			this.valueLabelB.TabIndex = 5;
			this.valueLabelB.Text = "ヘッダー値";
			// 
			// nameLabelB
			// 
			this.nameLabelB.Enabled = false;
			this.nameLabelB.Location = new System.Drawing.Point(24, 40);
			this.nameLabelB.Name = "nameLabelB";
			this.nameLabelB.Size = new System.Drawing.Size(72, 16);
			this.nameLabelB.TabIndex = 1;
			this.nameLabelB.Text = "ヘッダー名";
			// 
			// nameComboBoxB
			// 
			this.nameComboBoxB.Enabled = false;
			this.nameComboBoxB.Location = new System.Drawing.Point(24, 56);
			this.nameComboBoxB.Name = "nameComboBoxB";
			this.nameComboBoxB.Size = new System.Drawing.Size(144, 20);
			this.nameComboBoxB.TabIndex = 12;
			this.nameComboBoxB.KeyDown += new System.Windows.Forms.KeyEventHandler(this.nameComboBoxB_KeyDown);
			this.nameComboBoxB.SelectedIndexChanged += new System.EventHandler(this.nameComboBoxB_SelectedIndexChanged);
			// 
			// regexCheckBoxB
			// 
			this.regexCheckBoxB.Enabled = false;
			this.regexCheckBoxB.Location = new System.Drawing.Point(208, 96);
			this.regexCheckBoxB.Name = "regexCheckBoxB";
			this.regexCheckBoxB.Size = new System.Drawing.Size(152, 16);
			this.regexCheckBoxB.TabIndex = 18;
			this.regexCheckBoxB.Text = "正規表現を使用する";
			this.regexCheckBoxB.CheckedChanged += new System.EventHandler(this.regexCheckBoxB_CheckedChanged);
			// 
			// conditionComboBoxB
			// 
			this.conditionComboBoxB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.conditionComboBoxB.Enabled = false;
			this.conditionComboBoxB.Location = new System.Drawing.Point(368, 56);
			this.conditionComboBoxB.Name = "conditionComboBoxB";
			this.conditionComboBoxB.Size = new System.Drawing.Size(104, 20);
			this.conditionComboBoxB.TabIndex = 19;
			// 
			// conditionLabelB
			// 
			this.conditionLabelB.Enabled = false;
			this.conditionLabelB.Location = new System.Drawing.Point(368, 40);
			this.conditionLabelB.Name = "conditionLabelB";
			this.conditionLabelB.Size = new System.Drawing.Size(56, 16);
			this.conditionLabelB.TabIndex = 8;
			this.conditionLabelB.Text = "条件";
			// 
			// equationCheckBoxB
			// 
			this.equationCheckBoxB.Enabled = false;
			this.equationCheckBoxB.Location = new System.Drawing.Point(208, 80);
			this.equationCheckBoxB.Name = "equationCheckBoxB";
			this.equationCheckBoxB.Size = new System.Drawing.Size(152, 16);
			this.equationCheckBoxB.TabIndex = 17;
			this.equationCheckBoxB.Text = "大文字小文字を同一視";
			this.equationCheckBoxB.CheckedChanged += new System.EventHandler(this.equationCheckBoxB_CheckedChanged);
			// 
			// valueTextBoxB
			// 
			this.valueTextBoxB.Enabled = false;
			this.valueTextBoxB.Location = new System.Drawing.Point(200, 56);
			this.valueTextBoxB.Name = "valueTextBoxB";
			this.valueTextBoxB.Size = new System.Drawing.Size(160, 19);
			this.valueTextBoxB.TabIndex = 16;
			this.valueTextBoxB.Text = "";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.useCheckBoxC);
			this.groupBox3.Controls.Add(this.notContainCheckBoxC);
			this.groupBox3.Controls.Add(this.isLabelC);
			this.groupBox3.Controls.Add(this.valueLabelC);
			this.groupBox3.Controls.Add(this.nameLabelC);
			this.groupBox3.Controls.Add(this.nameComboBoxC);
			this.groupBox3.Controls.Add(this.regexCheckBoxC);
			this.groupBox3.Controls.Add(this.conditionComboBoxC);
			this.groupBox3.Controls.Add(this.conditionLabelC);
			this.groupBox3.Controls.Add(this.equationCheckBoxC);
			this.groupBox3.Controls.Add(this.valueTextBoxC);
			this.groupBox3.Location = new System.Drawing.Point(8, 264);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(480, 120);
			this.groupBox3.TabIndex = 25;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "条件C";
			// 
			// useCheckBoxC
			// 
			this.useCheckBoxC.Location = new System.Drawing.Point(8, 16);
			this.useCheckBoxC.Name = "useCheckBoxC";
			this.useCheckBoxC.Size = new System.Drawing.Size(464, 16);
			this.useCheckBoxC.TabIndex = 21;
			this.useCheckBoxC.Text = "条件Cを使用する";
			this.useCheckBoxC.CheckedChanged += new System.EventHandler(this.useCheckBoxC_CheckedChanged);
			// 
			// notContainCheckBoxC
			// 
			this.notContainCheckBoxC.Enabled = false;
			this.notContainCheckBoxC.Location = new System.Drawing.Point(32, 80);
			this.notContainCheckBoxC.Name = "notContainCheckBoxC";
			this.notContainCheckBoxC.Size = new System.Drawing.Size(144, 16);
			this.notContainCheckBoxC.TabIndex = 23;
			this.notContainCheckBoxC.Text = "ヘッダー名を含まない";
			this.notContainCheckBoxC.CheckedChanged += new System.EventHandler(this.notContainCheckBoxC_CheckedChanged);
			// 
			// isLabelC
			// 
			this.isLabelC.Location = new System.Drawing.Point(176, 60);
			this.isLabelC.Name = "isLabelC";
			this.isLabelC.Size = new System.Drawing.Size(16, 16);
			this.isLabelC.TabIndex = 4;
			this.isLabelC.Text = "が";
			// 
			// valueLabelC
			// 
			this.valueLabelC.Enabled = false;
			this.valueLabelC.Location = new System.Drawing.Point(200, 40);
			this.valueLabelC.Name = "valueLabelC";
			this.valueLabelC.Size = new System.Drawing.Size(64, 16);
			this.valueLabelC.TabIndex = 5;
			this.valueLabelC.Text = "ヘッダー値";
			// 
			// nameLabelC
			// 
			this.nameLabelC.Enabled = false;
			this.nameLabelC.Location = new System.Drawing.Point(24, 40);
			this.nameLabelC.Name = "nameLabelC";
			this.nameLabelC.Size = new System.Drawing.Size(72, 16);
			this.nameLabelC.TabIndex = 1;
			this.nameLabelC.Text = "ヘッダー名";
			// 
			// nameComboBoxC
			// 
			this.nameComboBoxC.Enabled = false;
			this.nameComboBoxC.Location = new System.Drawing.Point(24, 56);
			this.nameComboBoxC.Name = "nameComboBoxC";
			this.nameComboBoxC.Size = new System.Drawing.Size(144, 20);
			this.nameComboBoxC.TabIndex = 22;
			this.nameComboBoxC.KeyDown += new System.Windows.Forms.KeyEventHandler(this.nameComboBoxC_KeyDown);
			this.nameComboBoxC.SelectedIndexChanged += new System.EventHandler(this.nameComboBoxC_SelectedIndexChanged);
			// 
			// regexCheckBoxC
			// 
			this.regexCheckBoxC.Enabled = false;
			this.regexCheckBoxC.Location = new System.Drawing.Point(208, 96);
			this.regexCheckBoxC.Name = "regexCheckBoxC";
			this.regexCheckBoxC.Size = new System.Drawing.Size(152, 16);
			this.regexCheckBoxC.TabIndex = 28;
			this.regexCheckBoxC.Text = "正規表現を使用する";
			this.regexCheckBoxC.CheckedChanged += new System.EventHandler(this.regexCheckBoxC_CheckedChanged);
			// 
			// conditionComboBoxC
			// 
			this.conditionComboBoxC.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.conditionComboBoxC.Enabled = false;
			this.conditionComboBoxC.Location = new System.Drawing.Point(368, 56);
			this.conditionComboBoxC.Name = "conditionComboBoxC";
			this.conditionComboBoxC.Size = new System.Drawing.Size(104, 20);
			this.conditionComboBoxC.TabIndex = 29;
			// 
			// conditionLabelC
			// 
			this.conditionLabelC.Enabled = false;
			this.conditionLabelC.Location = new System.Drawing.Point(368, 40);
			this.conditionLabelC.Name = "conditionLabelC";
			this.conditionLabelC.Size = new System.Drawing.Size(56, 16);
			this.conditionLabelC.TabIndex = 8;
			this.conditionLabelC.Text = "条件";
			// 
			// equationCheckBoxC
			// 
			this.equationCheckBoxC.Enabled = false;
			this.equationCheckBoxC.Location = new System.Drawing.Point(208, 80);
			this.equationCheckBoxC.Name = "equationCheckBoxC";
			this.equationCheckBoxC.Size = new System.Drawing.Size(152, 16);
			this.equationCheckBoxC.TabIndex = 27;
			this.equationCheckBoxC.Text = "大文字小文字を同一視";
			this.equationCheckBoxC.CheckedChanged += new System.EventHandler(this.equationCheckBoxC_CheckedChanged);
			// 
			// valueTextBoxC
			// 
			this.valueTextBoxC.Enabled = false;
			this.valueTextBoxC.Location = new System.Drawing.Point(200, 56);
			this.valueTextBoxC.Name = "valueTextBoxC";
			this.valueTextBoxC.Size = new System.Drawing.Size(160, 19);
			this.valueTextBoxC.TabIndex = 26;
			this.valueTextBoxC.Text = "";
			// 
			// combiLabel
			// 
			this.combiLabel.Enabled = false;
			this.combiLabel.Location = new System.Drawing.Point(16, 402);
			this.combiLabel.Name = "combiLabel";
			this.combiLabel.Size = new System.Drawing.Size(72, 14);
			this.combiLabel.TabIndex = 26;
			this.combiLabel.Text = "組み合わせ";
			// 
			// combiComboBox
			// 
			this.combiComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combiComboBox.Enabled = false;
			this.combiComboBox.Location = new System.Drawing.Point(88, 400);
			this.combiComboBox.Name = "combiComboBox";
			this.combiComboBox.Size = new System.Drawing.Size(208, 20);
			this.combiComboBox.TabIndex = 31;
			// 
			// FilterInputDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(498, 471);
			this.Controls.Add(this.combiComboBox);
			this.Controls.Add(this.combiLabel);
			this.Controls.Add(this.filterNameTextBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.filterNameLabel);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilterInputDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "フィルタ条件設定";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Adds each name in extendHeaderNameList to all three header-name lists unless it equals
		/// an entry of HEADER_NAMES. Added names land after the built-in entries. The constructor
		/// saved the built-in count in nameComboItemCount*, and the Delete-key handlers rely on
		/// that to tell an added name from a built-in one. Names that repeat within
		/// extendHeaderNameList itself are added once per occurrence.
		/// </summary>
		private void SetExtendHeaderName()
		{
			for (int i = 0 ; i < extendHeaderNameList.Count ; i++)
			{
				bool isDefaultName = false;

				for (int j = 0 ; j < HEADER_NAMES.Length ; j++)
				{
					// Equals on the list element decides, so only a string with the same case is
					// skipped: "subject" is added next to the built-in "Subject".
					if (extendHeaderNameList[i].Equals(HEADER_NAMES[j]))
					{
						isDefaultName = true;
						break;
					}
				}

				if (isDefaultName == true)
				{
					continue;
				}
			
				// The same element object is added to all three boxes, so a Delete-key handler's
				// extendHeaderNameList.Remove on a box item finds it by equality.
				nameComboBoxA.Items.Add(extendHeaderNameList[i]);
				nameComboBoxB.Items.Add(extendHeaderNameList[i]);
				nameComboBoxC.Items.Add(extendHeaderNameList[i]);
			}
		}

		/// <summary>
		/// Validates the name, then each condition in use, in the order A, B, C. It stops at the
		/// first failure and focuses the offending control. isOKButtonClicked is set only when
		/// every check passes.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Only an empty name is rejected; a name made of spaces has a length above zero and
			// passes.
			if (filterNameTextBox.Text.Length == 0)
			{
				MessageBox.Show(this, "フィルタ名が入力されていません", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				filterNameTextBox.Focus();
				return;
			}

			// The comparison is exact and case-sensitive. The caller is expected to leave out the
			// filter's own current name when editing, or an unchanged name is rejected.
			for (int i = 0 ; i < filterNameList.Count ; i++)
			{
				if (filterNameTextBox.Text.Equals((string)filterNameList[i]))
				{
					MessageBox.Show(this, "同名のフィルタが存在します", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					filterNameTextBox.Focus();
					return;
				}
			}
			
			// With not-contain checked, the value box is disabled and its text is not required.
			if (notContainCheckBoxA.Checked == false && valueTextBoxA.Text.Length == 0)
			{
				MessageBox.Show(this, "ヘッダー値が入力されていません(条件A)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				valueTextBoxA.Focus();
				return;
			}

			// SelectedIndex is used rather than the tracked index. A typed header name gives
			// SelectedIndex -1 without a change event, so the tracked index still holds the last
			// selection, which may be the body.
			if (nameComboBoxA.SelectedIndex == 0)
			{
				// For the mail body only condition 0 or 1 passes; 2 to 5 are refused.
				switch (conditionComboBoxA.SelectedIndex)
				{
					case 0:
					case 1:
						break;
					default:
						MessageBox.Show(this, "本文に選択したフィルタの条件を指定することはできません(条件A)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						conditionComboBoxA.Focus();
						return;
				}
			}

			if (regexCheckBoxA.Checked == true)
			{
				// A valid pattern with condition 2, for example, still fails here, because only
				// codes 0 and 1 reach the parse check.
				switch(conditionComboBoxA.SelectedIndex)
				{
					case 0:
					case 1:
						try
						{
							// The pattern is compiled only to catch a parse error; the match
							// against "abc" is thrown away. A regex is allowed only with condition
							// 0 or 1, contains or not contains.
							Regex.IsMatch("abc", HeaderValueA);
						}
						catch(Exception ex)
						{
							MessageBox.Show(this, "ヘッダー値が不正です(条件A)\n" + ex.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							valueTextBoxA.Focus();
							return;
						}

						break;
					default:
						MessageBox.Show(this, "正規表現使用時には選択したフィルタの条件を指定することはできません(条件A)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						conditionComboBoxA.Focus();
						return;
				}
			}

			// A typed header name that is not in the list is added to the shared
			// extendHeaderNameList before the later conditions are validated. If B or C then
			// fails, the name stays in the list even though the dialog remains open.
			if (nameComboBoxA.SelectedIndex == -1)
			{
				extendHeaderNameList.Add(nameComboBoxA.Text);
			}

			// An unused B is not validated at all, but its values can still be read through the B
			// properties.
			if (useCheckBoxB.Checked == true)
			{
				if (notContainCheckBoxB.Checked == false && valueTextBoxB.Text.Length == 0)
				{
					MessageBox.Show(this, "ヘッダー値が入力されていません(条件B)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					valueTextBoxB.Focus();
					return;
				}
			
				if (nameComboBoxB.SelectedIndex == 0)
				{
					switch (conditionComboBoxB.SelectedIndex)
					{
						case 0:
						case 1:
							break;
						default:
							MessageBox.Show(this, "本文に選択したフィルタの条件を指定することはできません(条件B)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							conditionComboBoxB.Focus();
							return;
					}
				}
			
				if (regexCheckBoxB.Checked == true)
				{
					switch(conditionComboBoxB.SelectedIndex)
					{
						case 0:
						case 1:
							try
							{
								Regex.IsMatch("abc", HeaderValueB);
							}
							catch(Exception ex)
							{
								MessageBox.Show(this, "ヘッダー値が不正です(条件B)\n" + ex.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								valueTextBoxB.Focus();
								return;
							}

							break;
						default:
							MessageBox.Show(this, "正規表現使用時には選択したフィルタの条件を指定することはできません(条件B)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							conditionComboBoxB.Focus();
							return;
					}
				}

				if (nameComboBoxB.SelectedIndex == -1)
				{
					extendHeaderNameList.Add(nameComboBoxB.Text);
				}
			}

			// C follows the same checks as B and runs only after A and B have passed.
			if (useCheckBoxC.Checked == true)
			{
				if (notContainCheckBoxC.Checked == false && valueTextBoxC.Text.Length == 0)
				{
					MessageBox.Show(this, "ヘッダー値が入力されていません(条件C)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					valueTextBoxC.Focus();
					return;
				}
			
				if (nameComboBoxC.SelectedIndex == 0)
				{
					switch (conditionComboBoxC.SelectedIndex)
					{
						case 0:
						case 1:
							break;
						default:
							MessageBox.Show(this, "本文に選択したフィルタの条件を指定することはできません(条件C)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							conditionComboBoxC.Focus();
							return;
					}
				}
			
				if (regexCheckBoxC.Checked == true)
				{
					switch(conditionComboBoxC.SelectedIndex)
					{
						case 0:
						case 1:
							try
							{
								Regex.IsMatch("abc", HeaderValueC);
							}
							catch(Exception ex)
							{
								MessageBox.Show(this, "ヘッダー値が不正です(条件C)\n" + ex.Message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								valueTextBoxC.Focus();
								return;
							}

							break;
						default:
							MessageBox.Show(this, "正規表現使用時には選択したフィルタの条件を指定することはできません(条件C)", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							conditionComboBoxC.Focus();
							return;
					}
				}

				if (nameComboBoxC.SelectedIndex == -1)
				{
					extendHeaderNameList.Add(nameComboBoxC.Text);
				}
			}

			// okButton has no DialogResult, so callers tell OK from cancel by reading
			// IsOKButtonClicked after the dialog closes.
			isOKButtonClicked = true;
			Close();
		}

		/// <summary>
		/// Throws for an index outside 0–5.
		/// </summary>
		internal static string GetConditionText(int index)
		{
			return CONDITION_TEXTS[index];
		}

		/// <summary>
		/// Returns -1 when cond matches no entry. A null cond throws.
		/// </summary>
		internal static int GetConditionIndex(string cond)
		{
			for (int i = 0 ; i < CONDITION_TEXTS.Length ; i++)
			{
				// The match is exact, so a text with extra spaces or in another form gives -1.
				if (cond.Equals(CONDITION_TEXTS[i]))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Only box A's items change here; a deleted name stays listed in boxes B and C. The shared
		/// list loses one matching entry through Remove.
		/// </summary>
		private void nameComboBoxA_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// Only names at or past the built-in count can be deleted. With the 25
				// HEADER_NAMES entries, index 25 and above qualify. Delete on a built-in header,
				// or in text typed over a selected name, is left to the text.
				if ((nameComboBoxA.SelectedIndex > nameComboItemCountA - 1))
				{
					// The name is removed from the shared list before its item is removed. This
					// keeps the index pointing at the same item; after RemoveAt it would point at
					// the next one.
					extendHeaderNameList.Remove(nameComboBoxA.Items[nameComboSelectedIndexA]);
					nameComboBoxA.Items.RemoveAt(nameComboSelectedIndexA);
					// Selecting index 0 switches the condition to the mail body, which cannot use
					// "not contain". So the check box is cleared and the dependent controls are
					// re-enabled directly.
					nameComboBoxA.SelectedIndex = 0;
					notContainCheckBoxA.Checked = false;
					notContainCheckBoxA_CheckedChanged(sender, e);
				}
			}
			else
			{
				// The first key pressed after a selection change re-runs the enable logic and
				// turns the "not contain" box back on. Typing a free header name leaves the body
				// entry, so the box is allowed again.
				if (isItemChangedA == true)
				{
					notContainCheckBoxA_CheckedChanged(sender, e);
					notContainCheckBoxA.Enabled = true;
					isItemChangedA = false;
				}
			}
		}

		private void nameComboBoxA_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			nameComboSelectedIndexA = nameComboBoxA.SelectedIndex;
			isItemChangedA = true;

			// Index 0 is CONTENT_FILTER_NAME, the mail body. The body has no "not contain" option,
			// and its condition is reset to index 0 ("contains"). This matches the check in
			// okButton_Click that allows only conditions 0 and 1 for the body.
			if (nameComboSelectedIndexA == 0)
			{
				notContainCheckBoxA.Enabled = false;
				notContainCheckBoxA.Checked = false;
				conditionComboBoxA.SelectedIndex = 0;
			}
			else
			{
				// Any other index, including -1 from HeaderNameA's setter, allows not-contain
				// again.
				notContainCheckBoxA.Enabled = true;
			}
		}

		private void notContainCheckBoxA_CheckedChanged(object sender, System.EventArgs e)
		{
			if (notContainCheckBoxA.Checked == true)
			{
				isLabelA.Enabled = false;
				valueLabelA.Enabled = false;
				valueTextBoxA.Enabled = false;
				equationCheckBoxA.Enabled = false;
				regexCheckBoxA.Enabled = false;
				conditionLabelA.Enabled = false;
				conditionComboBoxA.Enabled = false;
			}
			else
			{
				isLabelA.Enabled = true;
				valueLabelA.Enabled = true;
				valueTextBoxA.Enabled = true;

				// The checked box of the pair stays enabled and the other is disabled; with
				// neither checked, both are enabled. This is the same rule the IsEquationA and
				// IsRegexA setters apply.
				if (equationCheckBoxA.Checked == true)
				{
					equationCheckBoxA.Enabled = true;
					regexCheckBoxA.Enabled = false;
				}
				else if (regexCheckBoxA.Checked == true)
				{
					equationCheckBoxA.Enabled = false;
					regexCheckBoxA.Enabled = true;
				}
				else
				{
					equationCheckBoxA.Enabled = true;
					regexCheckBoxA.Enabled = true;
				}

				conditionLabelA.Enabled = true;
				conditionComboBoxA.Enabled = true;
			}
		}

		private void regexCheckBoxA_CheckedChanged(object sender, System.EventArgs e)
		{
			if (regexCheckBoxA.Checked == true)
			{
				equationCheckBoxA.Enabled = false;
				// Clearing the case box fires equationCheckBoxA_CheckedChanged, which sets
				// regexCheckBoxA.Enabled to true; the regex box is the checked one, so it stays
				// usable.
				equationCheckBoxA.Checked = false;
			}
			else
			{
				equationCheckBoxA.Enabled = true;
			}
		}

		private void equationCheckBoxA_CheckedChanged(object sender, System.EventArgs e)
		{
			if (equationCheckBoxA.Checked == true)
			{
				regexCheckBoxA.Enabled = false;
				// The mirror of regexCheckBoxA_CheckedChanged: clearing regex fires that handler,
				// which re-enables the case box.
				regexCheckBoxA.Checked = false;
			}
			else
			{
				regexCheckBoxA.Enabled = true;
			}
		}

		/// <summary>
		/// Same Delete and first-key logic as nameComboBoxA_KeyDown, applied to box B and its own
		/// tracked index and count.
		/// </summary>
		private void nameComboBoxB_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				if ((nameComboBoxB.SelectedIndex > nameComboItemCountB - 1))
				{
					extendHeaderNameList.Remove(nameComboBoxB.Items[nameComboSelectedIndexB]);
					nameComboBoxB.Items.RemoveAt(nameComboSelectedIndexB);
					nameComboBoxB.SelectedIndex = 0;
					notContainCheckBoxB.Checked = false;
					notContainCheckBoxB_CheckedChanged(sender, e);
				}
			}
			else
			{
				if (isItemChangedB == true)
				{
					// While isInitProc is true this call changes nothing, and only the not-contain
					// box is enabled.
					notContainCheckBoxB_CheckedChanged(sender, e);
					notContainCheckBoxB.Enabled = true;
					isItemChangedB = false;
				}
			}
		}

		private void nameComboBoxB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			nameComboSelectedIndexB = nameComboBoxB.SelectedIndex;
			isItemChangedB = true;

			if (nameComboSelectedIndexB == 0)
			{
				// While isInitProc is true, condition B is filled in from a saved filter. Its
				// Enabled flags are left for useCheckBoxB_CheckedChanged to decide, so the group
				// does not light up while B is unused.
				if (isInitProc == false)
				{
					notContainCheckBoxB.Enabled = false;
				}

				// These two resets run even while loading, so a saved body condition always ends
				// up as not-contain off and condition 0.
				notContainCheckBoxB.Checked = false;
				conditionComboBoxB.SelectedIndex = 0;
			}
			else
			{
				if (isInitProc == false)
				{
					notContainCheckBoxB.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Same enable rules as notContainCheckBoxA_CheckedChanged. While loading, nothing is
		/// changed, and useCheckBoxB_CheckedChanged sets the flags instead.
		/// </summary>
		private void notContainCheckBoxB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (isInitProc == false)
			{
				if (notContainCheckBoxB.Checked == true)
				{
					isLabelB.Enabled = false;
					valueLabelB.Enabled = false;
					valueTextBoxB.Enabled = false;
					equationCheckBoxB.Enabled = false;
					regexCheckBoxB.Enabled = false;
					conditionLabelB.Enabled = false;
					conditionComboBoxB.Enabled = false;
				}
				else
				{
					isLabelB.Enabled = true;
					valueLabelB.Enabled = true;
					valueTextBoxB.Enabled = true;

					if (equationCheckBoxB.Checked == true)
					{
						equationCheckBoxB.Enabled = true;
						regexCheckBoxB.Enabled = false;
					}
					else if (regexCheckBoxB.Checked == true)
					{
						equationCheckBoxB.Enabled = false;
						regexCheckBoxB.Enabled = true;
					}
					else
					{
						equationCheckBoxB.Enabled = true;
						regexCheckBoxB.Enabled = true;
					}

					conditionLabelB.Enabled = true;
					conditionComboBoxB.Enabled = true;
				}
			}
		}

		/// <summary>
		/// While isInitProc is true, the case box is neither disabled nor cleared.
		/// </summary>
		private void regexCheckBoxB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (isInitProc == false)
			{
				if (regexCheckBoxB.Checked == true)
				{
					equationCheckBoxB.Enabled = false;
					equationCheckBoxB.Checked = false;
				}
				else
				{
					equationCheckBoxB.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Mirror of regexCheckBoxB_CheckedChanged; it is skipped while loading.
		/// </summary>
		private void equationCheckBoxB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (isInitProc == false)
			{
				if (equationCheckBoxB.Checked == true)
				{
					regexCheckBoxB.Enabled = false;
					regexCheckBoxB.Checked = false;
				}
				else
				{
					regexCheckBoxB.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Same as nameComboBoxA_KeyDown for box C; only box C's items change, and the name stays
		/// in boxes A and B.
		/// </summary>
		private void nameComboBoxC_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				if ((nameComboBoxC.SelectedIndex > nameComboItemCountC - 1))
				{
					extendHeaderNameList.Remove(nameComboBoxC.Items[nameComboSelectedIndexC]);
					nameComboBoxC.Items.RemoveAt(nameComboSelectedIndexC);
					nameComboBoxC.SelectedIndex = 0;
					notContainCheckBoxC.Checked = false;
					notContainCheckBoxC_CheckedChanged(sender, e);
				}
			}
			else
			{
				if (isItemChangedC == true)
				{
					notContainCheckBoxC_CheckedChanged(sender, e);
					notContainCheckBoxC.Enabled = true;
					isItemChangedC = false;
				}
			}
		}

		/// <summary>
		/// Same as nameComboBoxB_SelectedIndexChanged for C; the Checked and condition resets also
		/// run while loading.
		/// </summary>
		private void nameComboBoxC_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			nameComboSelectedIndexC = nameComboBoxC.SelectedIndex;
			isItemChangedC = true;

			if (nameComboSelectedIndexC == 0)
			{
				if (isInitProc == false)
				{
					notContainCheckBoxC.Enabled = false;
				}

				notContainCheckBoxC.Checked = false;
				conditionComboBoxC.SelectedIndex = 0;
			}
			else
			{
				if (isInitProc == false)
				{
					notContainCheckBoxC.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Same enable rules for group C, skipped while isInitProc is true.
		/// </summary>
		private void notContainCheckBoxC_CheckedChanged(object sender, System.EventArgs e)
		{
			if (isInitProc == false)
			{
				if (notContainCheckBoxC.Checked == true)
				{
					isLabelC.Enabled = false;
					valueLabelC.Enabled = false;
					valueTextBoxC.Enabled = false;
					equationCheckBoxC.Enabled = false;
					regexCheckBoxC.Enabled = false;
					conditionLabelC.Enabled = false;
					conditionComboBoxC.Enabled = false;
				}
				else
				{
					isLabelC.Enabled = true;
					valueLabelC.Enabled = true;
					valueTextBoxC.Enabled = true;

					if (equationCheckBoxC.Checked == true)
					{
						equationCheckBoxC.Enabled = true;
						regexCheckBoxC.Enabled = false;
					}
					else if (regexCheckBoxC.Checked == true)
					{
						equationCheckBoxC.Enabled = false;
						regexCheckBoxC.Enabled = true;
					}
					else
					{
						equationCheckBoxC.Enabled = true;
						regexCheckBoxC.Enabled = true;
					}

					conditionLabelC.Enabled = true;
					conditionComboBoxC.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Mirror of the group A regex handler for C, skipped while loading.
		/// </summary>
		private void regexCheckBoxC_CheckedChanged(object sender, System.EventArgs e)
		{
			if (isInitProc == false)
			{
				if (regexCheckBoxC.Checked == true)
				{
					equationCheckBoxC.Enabled = false;
					equationCheckBoxC.Checked = false;
				}
				else
				{
					equationCheckBoxC.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Mirror of the group A case handler for C, skipped while loading.
		/// </summary>
		private void equationCheckBoxC_CheckedChanged(object sender, System.EventArgs e)
		{
			if (isInitProc == false)
			{
				if (equationCheckBoxC.Checked == true)
				{
					regexCheckBoxC.Enabled = false;
					regexCheckBoxC.Checked = false;
				}
				else
				{
					regexCheckBoxC.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Turns the whole B group on or off, then, outside loading, rebuilds the combination list
		/// for the new B and C pair and selects its first entry. For example, checking B while C is
		/// off gives the A/B set at index 0, so Combination returns 10.
		/// </summary>
		private void useCheckBoxB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (useCheckBoxB.Checked == true)
			{
				nameLabelB.Enabled = true;
				nameComboBoxB.Enabled = true;

				// Index 0, the mail body, never allows "not contain". Index -1, a typed name, also
				// leaves the box as it is.
				if (nameComboBoxB.SelectedIndex > 0)
				{
					notContainCheckBoxB.Enabled = true;
				}

				isLabelB.Enabled = true;
				valueLabelB.Enabled = true;
				valueTextBoxB.Enabled = true;

				// The same three-way rule as notContainCheckBoxA_CheckedChanged: the checked box
				// of the case and regex pair stays enabled.
				if (equationCheckBoxB.Checked == true)
				{
					equationCheckBoxB.Enabled = true;
					regexCheckBoxB.Enabled = false;
				}
				else if (regexCheckBoxB.Checked == true)
				{
					equationCheckBoxB.Enabled = false;
					regexCheckBoxB.Enabled = true;
				}
				else
				{
					equationCheckBoxB.Enabled = true;
					regexCheckBoxB.Enabled = true;
				}

				conditionLabelB.Enabled = true;
				conditionComboBoxB.Enabled = true;

				// During initialisation, the combination list is filled by the Combination setter
				// instead. Rebuilding it here would reset a loaded choice to index 0.
				if (isInitProc == false)
				{
					if (useCheckBoxC.Checked == true)
					{
						combiComboBox.Items.Clear();
						combiComboBox.Items.AddRange(COMBINATION_ABC_TEXTS);

						combiComboBox.SelectedIndex = 0;
						combiComboBox.Enabled = true;
						combiLabel.Enabled = true;
					}
					else
					{
						combiComboBox.Items.Clear();
						combiComboBox.Items.AddRange(COMBINATION_AB_TEXTS);

						combiComboBox.SelectedIndex = 0;
						combiComboBox.Enabled = true;
						combiLabel.Enabled = true;
					}
				}
			}
			else
			{
				nameLabelB.Enabled = false;
				nameComboBoxB.Enabled = false;
				notContainCheckBoxB.Enabled = false;
				isLabelB.Enabled = false;
				valueLabelB.Enabled = false;
				valueTextBoxB.Enabled = false;
				equationCheckBoxB.Enabled = false;
				regexCheckBoxB.Enabled = false;
				conditionLabelB.Enabled = false;
				conditionComboBoxB.Enabled = false;

				// Unchecking B with C on switches to the A/C set, code 20. With both off, the list
				// is emptied and disabled, and the Combination getter returns 0.
				if (isInitProc == false)
				{
					if (useCheckBoxC.Checked == true)
					{
						combiComboBox.Items.Clear();
						combiComboBox.Items.AddRange(COMBINATION_AC_TEXTS);

						combiComboBox.SelectedIndex = 0;
						combiComboBox.Enabled = true;
						combiLabel.Enabled = true;
					}
					else
					{
						combiComboBox.Items.Clear();
						combiComboBox.Enabled = false;
						combiLabel.Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of useCheckBoxB_CheckedChanged for C. Checking C while B is on gives the A/B/C
		/// set at index 0, code 30; checking C alone gives the A/C set, code 20.
		/// </summary>
		private void useCheckBoxC_CheckedChanged(object sender, System.EventArgs e)
		{
			if (useCheckBoxC.Checked == true)
			{
				nameLabelC.Enabled = true;
				nameComboBoxC.Enabled = true;

				// As with B, the body entry at index 0 and a typed name at -1 leave the
				// not-contain box as it is.
				if (nameComboBoxC.SelectedIndex > 0)
				{
					notContainCheckBoxC.Enabled = true;
				}

				isLabelC.Enabled = true;
				valueLabelC.Enabled = true;
				valueTextBoxC.Enabled = true;

				if (equationCheckBoxC.Checked == true)
				{
					equationCheckBoxC.Enabled = true;
					regexCheckBoxC.Enabled = false;
				}
				else if (regexCheckBoxC.Checked == true)
				{
					equationCheckBoxC.Enabled = false;
					regexCheckBoxC.Enabled = true;
				}
				else
				{
					equationCheckBoxC.Enabled = true;
					regexCheckBoxC.Enabled = true;
				}

				conditionLabelC.Enabled = true;
				conditionComboBoxC.Enabled = true;

				if (isInitProc == false)
				{
					if (useCheckBoxB.Checked == true)
					{
						combiComboBox.Items.Clear();
						combiComboBox.Items.AddRange(COMBINATION_ABC_TEXTS);

						combiComboBox.SelectedIndex = 0;
						combiComboBox.Enabled = true;
						combiLabel.Enabled = true;
					}
					else
					{
						combiComboBox.Items.Clear();
						combiComboBox.Items.AddRange(COMBINATION_AC_TEXTS);

						combiComboBox.SelectedIndex = 0;
						combiComboBox.Enabled = true;
						combiLabel.Enabled = true;
					}
				}
			}
			else
			{
				nameLabelC.Enabled = false;
				nameComboBoxC.Enabled = false;
				notContainCheckBoxC.Enabled = false;
				isLabelC.Enabled = false;
				valueLabelC.Enabled = false;
				valueTextBoxC.Enabled = false;
				equationCheckBoxC.Enabled = false;
				regexCheckBoxC.Enabled = false;
				conditionLabelC.Enabled = false;
				conditionComboBoxC.Enabled = false;

				// Unchecking C falls back to the A/B set, code 10, when B is on, or empties and
				// disables the list when B is off.
				if (isInitProc == false)
				{
					if (useCheckBoxB.Checked == true)
					{
						combiComboBox.Items.Clear();
						combiComboBox.Items.AddRange(COMBINATION_AB_TEXTS);

						combiComboBox.SelectedIndex = 0;
						combiComboBox.Enabled = true;
						combiLabel.Enabled = true;
					}
					else
					{
						combiComboBox.Items.Clear();
						combiComboBox.Enabled = false;
						combiLabel.Enabled = false;
					}
				}
			}
		}
	}
}
