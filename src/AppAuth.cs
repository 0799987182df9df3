/*
 * Holds the signed-in credentials, the chosen product id and the product list, and runs the
 * startup sequence that checks them against the fax service. StartupProcessing goes through ping,
 * printer info, credential check, an optional product check, login details and finally
 * LoadAndSelectProduct, stopping with false at the first hard failure. The remembered flags
 * compare the current values with AppState.AppSettings, and Logout swaps a fresh instance into
 * AppState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Common;
using WF.SDK.Fax;
using WF.SDK.Models;

namespace SELVILOR.Printer
{
    public class AppAuth
    {
        public string User { get; set; }
        public string Pass { get; set; }
        public Guid ProdId { get; set; }
        public bool IsUsernameValid
        {
            // Null, empty, whitespace-only or "none" in any case are all invalid; for example "  "
            // and "None" both give false.
            get { return (!string.IsNullOrEmpty(User) && !string.IsNullOrEmpty(User.Trim()) && User.ToLower() != "none"); }
        }
        public bool IsPasswordValid
        {
            get { return (!string.IsNullOrEmpty(Pass) && !string.IsNullOrEmpty(Pass.Trim()) && Pass.ToLower() != "none"); }
        }
        public bool IsUserRemembered
        {
            get
            {
                // Both values must be valid and must match the saved settings exactly, compared
                // case-sensitively.
                if (IsUsernameValid && IsPasswordValid && User == AppState.AppSettings.User && Pass == AppState.AppSettings.Pass)
                {
                    return true;
                }
                return false;
            }
        }
        public bool IsProdRemembered
        {
            get
            {
                return (ProdId != Guid.Empty && ProdId == AppState.AppSettings.ProdId);
            }
        }
        public bool ApiFailed { get; set; } = false;
        public bool IsAuthenticated { get; private set; } = false;
        public LoginInfo CurrentUser { get; private set; } = null;
        public List<Product> AllProducts { get; private set; } = null;
        public Product CurrentProduct
        {
            get
            {
                // AllProducts is null until LoadAndSelectProduct succeeds; the exception
                // FirstOrDefault throws on it is caught and turned into null.
                try
                {
                    return AllProducts.FirstOrDefault(i => i.Id == ProdId);
                }
                catch
                {
                    return null;
                }
            }
        }

        public void Logout()
        {
            // Replaces the global instance instead of clearing this one, so any code still holding
            // the old object keeps its credentials.
            AppState.AppAuth = new AppAuth();
        }

        public bool StartupProcessing()
        {
            AppState.Debug_WriteLine("AppAuth.StartupChecks() started...");
            AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Checking API...");
            if (ApiHelper.Ping("Startup Ping").Success)
            {
                AppState.Debug_WriteLine("...API is ok...");
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API is ok.");
                ApiFailed = false;
            }
            else
            {
                AppState.Debug_WriteLine("...Api Failed...");
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: API is NOT ok.");
                ApiFailed = true;
                // A failed ping stops startup before credentials are tried, leaving
                // IsAuthenticated as it was.
                return false;
            }

            AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Checking App version...");
            // GetPrinterInfo returns a fallback object when the service fails, so this step does
            // not stop startup.
            AppState.PrinterInfo = ApiHelper.GetPrinterInfo(AppState.WhiteLabelBrand);

            AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Checking Credentials...");
            if (ApiHelper.Authenticate(User, Pass))
            {
                AppState.Debug_WriteLine("..." + User + " is authenticated...");
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: User is Authenticated.");
                IsAuthenticated = true;
            }
            else
            {
                AppState.Debug_WriteLine("..." + User + " is NOT authenticated...");
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: User is invalid.");
                IsAuthenticated = false;
                return false;
            }

            // A product that fails the check is cleared rather than failing startup, so
            // LoadAndSelectProduct below picks the first available product instead.
            if (ProdId != default(Guid))
            {
                AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Checking Product...");
                if (ApiHelper.AuthenticateWithProduct(User, Pass, ProdId))
                {
                    AppState.Debug_WriteLine("...Product is ok...");
                    AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Product is valid.");
                }
                else
                {
                    AppState.Debug_WriteLine("...product is NOT ok...");
                    AppState.FormInstance_Set_StatusBar(FormName.Main, "Status: Product is invalid.");
                    //Don't fail, just clear the bad product.
                    ProdId = Guid.Empty;
                }
            }
            // If this call fails, CurrentUser keeps its previous value and startup continues.
            var result = FaxInterface.GetLoginInfo(User, Pass);
            if (result.Success)
                CurrentUser = result.Result;
            return LoadAndSelectProduct();
        }


        /// <summary>
        /// Keeps ProdId when it matches a fetched product and otherwise selects the first one;
        /// returns false with ProdId cleared when the fetch fails or the list is empty. Example:
        /// ProdId empty and products [A, B] gives ProdId = A.Id and true. A failed fetch leaves
        /// AllProducts as it was.
        /// </summary>
        public bool LoadAndSelectProduct()
        {

            var result = FaxInterface.GetProductList(User, Pass, null);
            if (result.Success)
                AllProducts = result.Result;
            else
            {
                ProdId = Guid.Empty;
                return false;
            }
            if (AllProducts.Count == 0)
            {
                ProdId = Guid.Empty;
                return false;
            }

            if (CurrentProduct == null)
            {
                if (AllProducts.Count > 0)
                    ProdId = AllProducts[0].Id;
                else
                    ProdId = Guid.Empty;
            }
            return CurrentProduct != null;
        }
    }
}
