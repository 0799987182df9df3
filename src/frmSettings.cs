/*
 * Lets the user sign in and choose the settings the program keeps, working on the shared
 * AppState.AppAuth and AppState.AppSettings. The constructor fills every field from them. Login
 * checks the typed credentials on a scratch AppAuth, then loads them into the shared one and runs
 * StartupProcessing on a worker thread; the callback moves the outcome to the UI thread, which
 * reloads the product list and status. OK saves the user and advanced settings, copies them into
 * AppState's live values, starts or closes the debug window and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    /// <summary>
    /// Signs in, and chooses what the program keeps: the credentials, the default product, the
    /// completion report flag and the advanced settings. Shown modally by frmMain and frmFax.
    /// </summary>
    public class frmSettings : WFForm
    {
        public const string MODNAME = "frmSettings";

        #region Constructors

        public frmSettings()
        {
            InitializeComponent();
            WhitelabelSetup();

            if (DesignMode)
                return;

            // Closing the window in any way other than OK reports Cancel.
            DialogResult = DialogResult.Cancel;

            // InitView reads AppState, so it runs only after InitializeComponent has created the
            // controls it fills.
            InitView();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fills every field from the current sign-in and the saved settings.
        /// </summary>
        private void InitView()
        {
            AppAuth auth = AppState.AppAuth;
            AppSettings settings = AppState.AppSettings;

            // An unset user or password reads "None", which is shown as an empty box.
            txtUser.Text = auth.IsUsernameValid ? auth.User : "";
            txtPass.Text = auth.IsPasswordValid ? auth.Pass : "";
            chkRememberMe.Checked = auth.IsUserRemembered;

            // The product list is loaded before the default-product box is set, so both show the
            // same sign-in.
            LoadProductCombo();
            chkDefaultProduct.Checked = auth.IsProdRemembered;
            chkSendCompletionReport.Checked = settings.SendCompletionReport;

            chkDebug.Checked = settings.Debug;
            chkAllowSaveTiff.Checked = settings.AllowSaveTiff;
            chkDeleteFiles.Checked = settings.DeleteFiles;
            chkHideUpdate.Checked = settings.HideUpdate;
            txtEndpoint.Text = settings.APIEndpoint;
            txtEncoding.Text = settings.APIEncoding;

            Update_StatusBar();
        }

        /// <summary>
        /// Lists the signed-in user's products by name and selects the current one. The combo is
        /// disabled while there is no product list, for example before a successful login.
        /// </summary>
        private void LoadProductCombo()
        {
            // The combo is cleared first because this runs again after every login, and the
            // previous user's products must not stay listed.
            cboProduct.Items.Clear();
            // Each item is a ListItem<Product>, and the combo shows its DisplayText member.
            cboProduct.DisplayMember = "DisplayText";

            List<Product> products = AppState.AppAuth.AllProducts;

            if (products == null || products.Count == 0)
            {
                cboProduct.Enabled = false;
                return;
            }

            cboProduct.Enabled = true;

            // Products are listed sorted by name. If no product has the current ProdId (for
            // example Guid.Empty), nothing is selected, and OK then leaves ProdId unchanged.
            foreach (Product p in products.OrderBy(x => x.Name))
            {
                var item = new ListItem<Product>(p, p.Name);
                cboProduct.Items.Add(item);

                if (p.Id == AppState.AppAuth.ProdId)
                {
                    cboProduct.SelectedItem = item;
                }
            }
        }

        private Product GetSelectedProduct()
        {
            // A null or non-ListItem selection gives null rather than an exception.
            var item = cboProduct.SelectedItem as ListItem<Product>;
            return item == null ? null : item.Item;
        }

        /// <summary>
        /// Reports the state of the current sign-in. After a login attempt, a user that is not
        /// authenticated is reported as a failed login.
        /// </summary>
        private void Update_StatusBar(bool afterLogin = false)
        {
            AppAuth auth = AppState.AppAuth;

            // The API failure is checked first, so a failed call is not reported as a wrong user
            // name or password.
            if (auth.ApiFailed)
            {
                Set_StatusBar("Status: API call failed. Check the API endpoint.");
            }
            else if (!auth.IsAuthenticated)
            {
                Set_StatusBar(afterLogin ? "Status: Login failed. Check the user name and password." : "Status: Not logged in.");
            }
            else if (auth.CurrentProduct == null)
            {
                Set_StatusBar("Status: Logged in as " + auth.User + ". No product found.");
            }
            else
            {
                Set_StatusBar("Status: Logged in as " + auth.User + ".");
            }
        }

        /// <summary>
        /// Implements the Set Status Bar Method
        /// </summary>
        protected override void Set_StatusBar_Priv(GenericArg status)
        {
            sbStatus.Text = status.AsString("Status: OK");
        }

        #endregion

        #region Login

        /// <summary>
        /// Runs on a worker thread. An exception counts as a failed login, so the callback always
        /// runs and the buttons are enabled again.
        /// </summary>
        private void Login_Threaded(GenericArg arg)
        {
            try
            {
                // The boolean outcome is kept in arg.result, where Login_Callback reads it.
                arg.result = AppState.AppAuth.StartupProcessing();
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine($"Exception in {MODNAME} {nameof(Login_Threaded)}(): {ex.Message}");
                arg.result = false;
            }
        }

        /// <summary>
        /// Runs on the worker thread after Login_Threaded and hands the outcome to the UI thread.
        /// </summary>
        private void Login_Callback(GenericArg arg)
        {
            // The controls can only be changed on the UI thread, so the result is carried there in
            // a new GenericArg.
            Run_TaskOnSTAThread(new GenericArg(Login_Done_Priv, arg.result));
        }

        private void Login_Done_Priv(GenericArg arg)
        {
            // The window may have been cancelled while the login was running.
            if (IsDisposed)
                return;

            // AsBool(false) reads a missing result as a failed login.
            AppState.Debug_WriteLine($"{MODNAME} Login returned: {arg.AsBool(false)}");

            // The product list is reloaded because the login may have changed the user and so the
            // products.
            LoadProductCombo();
            Update_StatusBar(true);

            // These undo the disabling done in cmdLogin_Click, on success and failure alike.
            cmdLogin.Enabled = true;
            cmdOK.Enabled = true;
            Cursor = Cursors.Default;
        }

        #endregion

        #region Event Handlers

        private void cmdLogin_Click(object sender, EventArgs e)
        {
            // The typed values are checked on a scratch AppAuth, so a refused login leaves the
            // current sign-in as it is.
            AppAuth typed = new AppAuth() { User = txtUser.Text.Trim(), Pass = txtPass.Text };

            // Validity is as AppAuth defines it, so an empty box fails here and no login is
            // started.
            if (!typed.IsUsernameValid)
            {
                Set_StatusBar("Status: Enter a valid user name.");
                return;
            }

            if (!typed.IsPasswordValid)
            {
                Set_StatusBar("Status: Enter a valid password.");
                return;
            }

            // The typed endpoint applies to this login. A blank box keeps the current one.
            if (!string.IsNullOrWhiteSpace(txtEndpoint.Text))
            {
                // The endpoint is switched before the login so StartupProcessing uses it; it is
                // saved only when OK is pressed.
                ApiHelper.ResetEndpoint(txtEndpoint.Text.Trim());
            }

            // The product in use is carried over. StartupProcessing clears it if the new user
            // cannot use it, and then selects the user's first product.
            Guid prodId = AppState.AppAuth.ProdId;

            // From here the shared AppAuth holds the typed credentials, whether or not
            // StartupProcessing then succeeds.
            AppState.AppAuth.Logout();
            AppState.AppAuth.User = typed.User;
            AppState.AppAuth.Pass = typed.Pass;
            AppState.AppAuth.ProdId = prodId;

            // Login and OK stay disabled until Login_Done_Priv, so settings cannot be saved and a
            // second login cannot start while one is running.
            cmdLogin.Enabled = false;
            cmdOK.Enabled = false;
            Cursor = Cursors.WaitCursor;
            Set_StatusBar("Status: Logging in...");

            GenericArg arg = new GenericArg(Login_Threaded);
            arg.callbackMethod = Login_Callback;
            Run_ThreadedTask(arg);
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            AppAuth auth = AppState.AppAuth;

            Product product = GetSelectedProduct();
            if (product != null)
            {
                // With no product selected, the ProdId chosen by the login stays.
                auth.ProdId = product.Id;
            }

            // The signed-in credentials are kept. "none" and Guid.Empty clear the saved values.
            bool remember = chkRememberMe.Checked && auth.IsUsernameValid && auth.IsPasswordValid;

            // Example: with Remember me checked but no valid signed-in user, "none" is saved for
            // both user and password; with Default product unchecked, Guid.Empty is saved.
            try
            {
                AppState.AppSettings.SaveUserSettings(
                    remember ? auth.User : "none",
                    remember ? auth.Pass : "none",
                    chkDefaultProduct.Checked ? auth.ProdId : Guid.Empty,
                    chkSendCompletionReport.Checked);

                // The advanced settings are saved only if the user settings were saved without an
                // exception.
                AppState.AppSettings.SaveAdvancedSettings(
                    chkDebug.Checked,
                    chkAllowSaveTiff.Checked,
                    chkDeleteFiles.Checked,
                    chkHideUpdate.Checked,
                    txtEndpoint.Text,
                    txtEncoding.Text);
            }
            catch (Exception ex)
            {
                AppState.Debug_WriteLine($"Exception in {MODNAME} {nameof(cmdOK_Click)}(): {ex.Message}");
                Set_StatusBar("Status: Settings could not be saved.");
                // On failure the window stays open and AppState's live values are left unchanged.
                return;
            }

            // AppState's copies are updated so the settings act at once. A blank endpoint or
            // encoding leaves the saved value unchanged, so those two are read back.
            AppState.Debug = chkDebug.Checked;
            AppState.AllowSaveTiff = chkAllowSaveTiff.Checked;
            AppState.DeleteFiles = chkDeleteFiles.Checked;
            // The endpoint and encoding are read back from AppSettings, as the saved value is used
            // when the box was left blank.
            AppState.APIEncoding = AppState.AppSettings.APIEncoding;
            ApiHelper.ResetEndpoint(AppState.AppSettings.APIEndpoint);

            if (AppState.Debug)
                AppState.Debug_StartForm(false);
            else
                AppState.FormInstance_Destroy(FormName.Debug);

            // The window closes only after every setting has been applied.
            Form_Close(DialogResult.OK);
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Nothing is saved, but a login already done in this window stays in AppState.AppAuth.
            Form_Close(DialogResult.Cancel);
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        private Label lblUser;
        private TextBox txtUser;
        private Label lblPass;
        private TextBox txtPass;
        private CheckBox chkRememberMe;
        private Button cmdLogin;
        private Label lblProduct;
        private ComboBox cboProduct;
        private CheckBox chkDefaultProduct;
        private CheckBox chkSendCompletionReport;
        private GroupBox grpAdvanced;
        private CheckBox chkDebug;
        private CheckBox chkAllowSaveTiff;
        private CheckBox chkDeleteFiles;
        private CheckBox chkHideUpdate;
        private Label lblEndpoint;
        private TextBox txtEndpoint;
        private Label lblEncoding;
        private TextBox txtEncoding;
        private Button cmdOK;
        private Button cmdCancel;
        private StatusStrip sb;
        private ToolStripStatusLabel sbStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed-size dialog; the tab order runs user, password, Remember me, Login,
        /// product, the advanced group, then OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUser = new Label();
            this.txtUser = new TextBox();
            this.lblPass = new Label();
            this.txtPass = new TextBox();
            this.chkRememberMe = new CheckBox();
            this.cmdLogin = new Button();
            this.lblProduct = new Label();
            this.cboProduct = new ComboBox();
            this.chkDefaultProduct = new CheckBox();
            this.chkSendCompletionReport = new CheckBox();
            this.grpAdvanced = new GroupBox();
            this.chkDebug = new CheckBox();
            this.chkAllowSaveTiff = new CheckBox();
            this.chkDeleteFiles = new CheckBox();
            this.chkHideUpdate = new CheckBox();
            this.lblEndpoint = new Label();
            this.txtEndpoint = new TextBox();
            this.lblEncoding = new Label();
            this.txtEncoding = new TextBox();
            this.cmdOK = new Button();
            this.cmdCancel = new Button();
            this.sb = new StatusStrip();
            this.sbStatus = new ToolStripStatusLabel();
            this.grpAdvanced.SuspendLayout();
            this.sb.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new Point(12, 15);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new Size(63, 13);
            this.lblUser.TabIndex = 0;
            this.lblUser.Text = "User Name:";
            // 
            // txtUser
            // 
            this.txtUser.Location = new Point(110, 12);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new Size(230, 20);
            this.txtUser.TabIndex = 1;
            // 
            // lblPass
            // 
            this.lblPass.AutoSize = true;
            this.lblPass.Location = new Point(12, 41);
            this.lblPass.Name = "lblPass";
            this.lblPass.Size = new Size(56, 13);
            this.lblPass.TabIndex = 2;
            this.lblPass.Text = "Password:";
            // 
            // txtPass
            // 
            this.txtPass.Location = new Point(110, 38);
            this.txtPass.Name = "txtPass";
            this.txtPass.Size = new Size(230, 20);
            this.txtPass.TabIndex = 3;
            this.txtPass.UseSystemPasswordChar = true;
            // 
            // chkRememberMe
            // 
            this.chkRememberMe.AutoSize = true;
            this.chkRememberMe.Location = new Point(110, 66);
            this.chkRememberMe.Name = "chkRememberMe";
            this.chkRememberMe.Size = new Size(95, 17);
            this.chkRememberMe.TabIndex = 4;
            this.chkRememberMe.Text = "Remember me";
            this.chkRememberMe.UseVisualStyleBackColor = true;
            // 
            // cmdLogin
            // 
            this.cmdLogin.Location = new Point(265, 63);
            this.cmdLogin.Name = "cmdLogin";
            this.cmdLogin.Size = new Size(75, 25);
            this.cmdLogin.TabIndex = 5;
            this.cmdLogin.Text = "Login";
            this.cmdLogin.UseVisualStyleBackColor = true;
            this.cmdLogin.Click += new EventHandler(this.cmdLogin_Click);
            // 
            // lblProduct
            // 
            this.lblProduct.AutoSize = true;
            this.lblProduct.Location = new Point(12, 104);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new Size(47, 13);
            this.lblProduct.TabIndex = 6;
            this.lblProduct.Text = "Product:";
            // 
            // cboProduct
            // 
            this.cboProduct.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboProduct.FormattingEnabled = true;
            this.cboProduct.Location = new Point(110, 101);
            this.cboProduct.Name = "cboProduct";
            this.cboProduct.Size = new Size(230, 21);
            this.cboProduct.TabIndex = 7;
            // 
            // chkDefaultProduct
            // 
            this.chkDefaultProduct.AutoSize = true;
            this.chkDefaultProduct.Location = new Point(110, 128);
            this.chkDefaultProduct.Name = "chkDefaultProduct";
            this.chkDefaultProduct.Size = new Size(100, 17);
            this.chkDefaultProduct.TabIndex = 8;
            this.chkDefaultProduct.Text = "Default product";
            this.chkDefaultProduct.UseVisualStyleBackColor = true;
            // 
            // chkSendCompletionReport
            // 
            this.chkSendCompletionReport.AutoSize = true;
            this.chkSendCompletionReport.Location = new Point(110, 151);
            this.chkSendCompletionReport.Name = "chkSendCompletionReport";
            this.chkSendCompletionReport.Size = new Size(139, 17);
            this.chkSendCompletionReport.TabIndex = 9;
            this.chkSendCompletionReport.Text = "Send completion report";
            this.chkSendCompletionReport.UseVisualStyleBackColor = true;
            // 
            // grpAdvanced
            // 
            this.grpAdvanced.Controls.Add(this.chkDebug);
            this.grpAdvanced.Controls.Add(this.chkAllowSaveTiff);
            this.grpAdvanced.Controls.Add(this.chkDeleteFiles);
            this.grpAdvanced.Controls.Add(this.chkHideUpdate);
            this.grpAdvanced.Controls.Add(this.lblEndpoint);
            this.grpAdvanced.Controls.Add(this.txtEndpoint);
            this.grpAdvanced.Controls.Add(this.lblEncoding);
            this.grpAdvanced.Controls.Add(this.txtEncoding);
            this.grpAdvanced.Location = new Point(12, 180);
            this.grpAdvanced.Name = "grpAdvanced";
            this.grpAdvanced.Size = new Size(328, 178);
            this.grpAdvanced.TabIndex = 10;
            this.grpAdvanced.TabStop = false;
            this.grpAdvanced.Text = "Advanced Settings";
            // 
            // chkDebug
            // 
            this.chkDebug.AutoSize = true;
            this.chkDebug.Location = new Point(12, 22);
            this.chkDebug.Name = "chkDebug";
            this.chkDebug.Size = new Size(58, 17);
            this.chkDebug.TabIndex = 0;
            this.chkDebug.Text = "Debug";
            this.chkDebug.UseVisualStyleBackColor = true;
            // 
            // chkAllowSaveTiff
            // 
            this.chkAllowSaveTiff.AutoSize = true;
            this.chkAllowSaveTiff.Location = new Point(12, 45);
            this.chkAllowSaveTiff.Name = "chkAllowSaveTiff";
            this.chkAllowSaveTiff.Size = new Size(99, 17);
            this.chkAllowSaveTiff.TabIndex = 1;
            this.chkAllowSaveTiff.Text = "Allow save TIFF";
            this.chkAllowSaveTiff.UseVisualStyleBackColor = true;
            // 
            // chkDeleteFiles
            // 
            this.chkDeleteFiles.AutoSize = true;
            this.chkDeleteFiles.Location = new Point(12, 68);
            this.chkDeleteFiles.Name = "chkDeleteFiles";
            this.chkDeleteFiles.Size = new Size(191, 17);
            this.chkDeleteFiles.TabIndex = 2;
            this.chkDeleteFiles.Text = "Delete temporary print files on exit";
            this.chkDeleteFiles.UseVisualStyleBackColor = true;
            // 
            // chkHideUpdate
            // 
            this.chkHideUpdate.AutoSize = true;
            this.chkHideUpdate.Location = new Point(12, 91);
            this.chkHideUpdate.Name = "chkHideUpdate";
            this.chkHideUpdate.Size = new Size(119, 17);
            this.chkHideUpdate.TabIndex = 3;
            this.chkHideUpdate.Text = "Hide update notice";
            this.chkHideUpdate.UseVisualStyleBackColor = true;
            // 
            // lblEndpoint
            // 
            this.lblEndpoint.AutoSize = true;
            this.lblEndpoint.Location = new Point(9, 122);
            this.lblEndpoint.Name = "lblEndpoint";
            this.lblEndpoint.Size = new Size(73, 13);
            this.lblEndpoint.TabIndex = 4;
            this.lblEndpoint.Text = "API Endpoint:";
            // 
            // txtEndpoint
            // 
            this.txtEndpoint.Location = new Point(98, 119);
            this.txtEndpoint.Name = "txtEndpoint";
            this.txtEndpoint.Size = new Size(218, 20);
            this.txtEndpoint.TabIndex = 5;
            // 
            // lblEncoding
            // 
            this.lblEncoding.AutoSize = true;
            this.lblEncoding.Location = new Point(9, 148);
            this.lblEncoding.Name = "lblEncoding";
            this.lblEncoding.Size = new Size(75, 13);
            this.lblEncoding.TabIndex = 6;
            this.lblEncoding.Text = "API Encoding:";
            // 
            // txtEncoding
            // 
            this.txtEncoding.Location = new Point(98, 145);
            this.txtEncoding.Name = "txtEncoding";
            this.txtEncoding.Size = new Size(218, 20);
            this.txtEncoding.TabIndex = 7;
            // 
            // cmdOK
            // 
            this.cmdOK.Location = new Point(184, 370);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new Size(75, 30);
            this.cmdOK.TabIndex = 11;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Location = new Point(265, 370);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new Size(75, 30);
            this.cmdCancel.TabIndex = 12;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new EventHandler(this.cmdCancel_Click);
            // 
            // sb
            // 
            this.sb.Items.AddRange(new ToolStripItem[] {
            this.sbStatus});
            this.sb.Location = new Point(0, 412);
            this.sb.Name = "sb";
            this.sb.Size = new Size(352, 22);
            this.sb.SizingGrip = false;
            this.sb.TabIndex = 13;
            this.sb.Text = "statusStrip1";
            // 
            // sbStatus
            // 
            this.sbStatus.Name = "sbStatus";
            this.sbStatus.Size = new Size(64, 17);
            this.sbStatus.Text = "Status : OK";
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(352, 434);
            this.Controls.Add(this.lblUser);
            this.Controls.Add(this.txtUser);
            this.Controls.Add(this.lblPass);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.chkRememberMe);
            this.Controls.Add(this.cmdLogin);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.cboProduct);
            this.Controls.Add(this.chkDefaultProduct);
            this.Controls.Add(this.chkSendCompletionReport);
            this.Controls.Add(this.grpAdvanced);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.sb);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = MODNAME;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.grpAdvanced.ResumeLayout(false);
            this.grpAdvanced.PerformLayout();
            this.sb.ResumeLayout(false);
            this.sb.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
