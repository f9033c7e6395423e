/*
 * Stores licence records in a System table of a SQL Server database, one row per product. Product,
 * install date, trial days and checksum are stored encoded; the licence key and customer id are
 * stored in plain text. All instances share a static dictionary of decoded statuses: a read that
 * misses rebuilds it from every row, and each write clears it so the next read reloads. The
 * machine key is the server's own network name, cached until the connection string changes. With
 * Database storage the current date comes from the server clock. Trial records are seeded for one
 * product, or for a fixed list of codes plus those found in the product table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace ZendaRa.Tools
{
    public class ZenvoriaDbLicenseClient : ZendaRaClient
    {
        /// <summary>
        /// Encoded server key cache; null or empty means the key is fetched again on next use.
        /// </summary>
        private string _machineKey;
        private string _connectionString;

        public ZenvoriaDbLicenseClient()
        {
        }

        /// <summary>
        /// Only this constructor sets storage to Database; the parameterless one keeps File, so the
        /// date then comes from the local clock.
        /// </summary>
        public ZenvoriaDbLicenseClient(string ConnectionString)
        {
            this._location = ZendaRaClient.PrivateStorage.Database;
            this._connectionString = ConnectionString;
        }

        public string ConnectionString
        {
            get { return this._connectionString; }
            set
            {
                this._connectionString = value;
                // Clearing the cached key makes the next call read the server key through the new
                // connection.
                this._machineKey = null;
            }
        }

        /// <summary>
        /// Process-wide cache keyed by product code and shared by all instances; null means it is
        /// not loaded.
        /// </summary>
        public static Dictionary<string, LicenseStatusInfo> Licenses { get; set; }

        public override string GetZenvoriaMachineKey()
        {
            if (string.IsNullOrEmpty(this._machineKey))
            {
                var hardWareInfo = new HardwareInfo();
                // The hardware helper swallows connection errors and returns its literal default,
                // so an unreachable server still yields a key.
                this._machineKey = HumanBase32.EncodeText(hardWareInfo.GetZenvoriaServerKey(this._connectionString));
            }
            return this._machineKey;
        }

        protected internal override bool InitLicenseCore(string productId, int TrialDays)
        {
            bool result = false;
            string CurrentDate = this.GetCurrentDate();
            // The checksum input concatenates product id, date and trial days as text, e.g.
            // product P, the date and 14 give P + yyyyMMdd + 14; FillLicenseStatusInfo recomputes
            // the same string.
            string CRC = this.GenerateCrc(productId + CurrentDate + TrialDays);

            try
            {
                using (SqlConnection con = new SqlConnection(this._connectionString))
                {
                    con.Open();


                    SqlCommand cmd = new SqlCommand("INSERT INTO System (P,D,T,C) VALUES (@ProductId,@Date,@TrialDays,@CRC)",
                        con);

                    cmd.Parameters.Add("@ProductId", SqlDbType.NVarChar);
                    cmd.Parameters.Add("@Date", SqlDbType.NVarChar);
                    cmd.Parameters.Add("@TrialDays", SqlDbType.NVarChar);
                    cmd.Parameters.Add("@CRC", SqlDbType.NVarChar);

                    cmd.Parameters["@ProductId"].Value = HumanBase32.EncodeText(productId);
                    cmd.Parameters["@Date"].Value = HumanBase32.EncodeText(CurrentDate);
                    cmd.Parameters["@TrialDays"].Value = HumanBase32.EncodeText(TrialDays.ToString());
                    cmd.Parameters["@CRC"].Value = HumanBase32.EncodeText(CRC);

                    // An existing row for the product is left untouched and counts as success; the
                    // insert runs only when no row is found, and succeeds when it affects exactly
                    // one row.
                    SqlCommand cmdC = new SqlCommand("SELECT P FROM System WHERE P=@ProductId", con);
                    cmdC.Parameters.AddWithValue("@ProductId", HumanBase32.EncodeText(productId));
                    object obj = cmdC.ExecuteScalar();
                    string objStr = string.Empty;
                    if (obj != null)
                    {
                        objStr = obj.ToString();
                        result = true;
                    }
                    if (string.IsNullOrEmpty(objStr))
                    {
                        result = (cmd.ExecuteNonQuery() == 1);
                    }
                }
            }
            catch
            {
                throw;
            }


            return result;
        }

        protected internal override bool RemoveLicenseCore(string productCode)
        {
            bool result = false;
            try
            {
                using (SqlConnection con = new SqlConnection(this._connectionString))
                {
                    con.Open();

                    SqlCommand cmd = new SqlCommand(
                        "UPDATE System SET K = @LicenseKey WHERE P = @ProductId", con)
                    { Parameters = { { "@LicenseKey", SqlDbType.NVarChar } } };
                    // Blanks the licence key but keeps the row with its trial fields; clearing the
                    // cache makes the next read see the change.
                    cmd.Parameters["@LicenseKey"].Value = "";
                    cmd.Parameters.AddWithValue("@ProductId", HumanBase32.EncodeText(productCode));

                    result = (cmd.ExecuteNonQuery() == 1);
                    ZenvoriaDbLicenseClient.Licenses = null;
                }
            }
            catch
            {
                throw;
            }

            return result;
        }

        protected internal override bool WriteLicenseCore(string CustomerId, string LicenseKey, string specialCode)
        {
            bool result = false;
            // The key is parsed before any write, and its product id selects the row to update.
            LicenseInfo licenseInfo = this.CheckLicense(CustomerId, LicenseKey);

            try
            {
                if (licenseInfo.LicenseOk == true)
                {
                    // For a valid key, a missing row is first created with zero trial days so the
                    // update below has a row to change; an existing row is left as it is.
                    this.InitLicense(licenseInfo.ProductId, 0);
                }

                using (SqlConnection con = new SqlConnection(this._connectionString))
                {
                    con.Open();

                    SqlCommand cmd = new SqlCommand(
                        "UPDATE System SET K = @LicenseKey, CI = @CustomerId, SP=@SpecialCode WHERE P = @ProductId", con);
                    // The licence key and customer id are stored unencoded, while the special code
                    // is stored encoded, or as NULL when it is empty.
                    cmd.Parameters.AddWithValue("@LicenseKey", LicenseKey);
                    cmd.Parameters.AddWithValue("@CustomerId", CustomerId);
                    if (!string.IsNullOrEmpty(specialCode))
                    {
                        cmd.Parameters.AddWithValue("@SpecialCode", HumanBase32.EncodeText(specialCode));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SpecialCode", DBNull.Value);
                    }
                    // The update runs even when the key failed validation, keyed by the product id
                    // parsed from it; any exception makes the method return false.
                    cmd.Parameters.AddWithValue("@ProductId", HumanBase32.EncodeText(licenseInfo.ProductId));
                    result = (cmd.ExecuteNonQuery() == 1);
                    ZenvoriaDbLicenseClient.Licenses = null;
                }
            }
            catch
            {
                return false;
            }

            return result;
        }


        protected internal override LicenseStatusInfo ReadLicenseCore(string productId)
        {
            LicenseStatusInfo status = null;
            SqlConnection con = null;

            SqlDataReader rdr = null;
            try
            {
                // A miss reloads the whole table, so asking for a product that has no row rereads
                // every row on each call.
                if ((ZenvoriaDbLicenseClient.Licenses == null || !ZenvoriaDbLicenseClient.Licenses.ContainsKey(productId)))
                {
                    // The shared dictionary is replaced before loading; if a row throws, it holds
                    // only the rows added before that row.
                    ZenvoriaDbLicenseClient.Licenses = new Dictionary<string, LicenseStatusInfo>();
                    using (con = new SqlConnection(this._connectionString))
                    {
                        con.Open();

                        SqlCommand cmd = new SqlCommand(
                            string.Format("SELECT P,D,T,C,K,CI,SP FROM System"),
                            con);

                        using (rdr = cmd.ExecuteReader())
                        {
                            while (rdr.Read())
                            {
                                status = new LicenseStatusInfo();

                                string licenseKey = rdr["K"].ToString();
                                string customerId = rdr["CI"].ToString();

                                string date = HumanBase32.DecodeText(rdr["D"].ToString());
                                string TrialDays = HumanBase32.DecodeText(rdr["T"].ToString());
                                string crc = HumanBase32.DecodeText(rdr["C"].ToString());
                                // Columns 6 and 0 are SP and P in the select list; NULL there
                                // gives a null special code or product code.
                                string specialCode = !rdr.IsDBNull(6) ? HumanBase32.DecodeText(rdr["SP"].ToString()) : null;
                                string productCode = !rdr.IsDBNull(0) ? HumanBase32.DecodeText(rdr["P"].ToString()) : null; ;
                                // Each status is computed with this instance's current date and
                                // machine key at load time and is then served from the cache to
                                // every instance.
                                FillLicenseStatusInfo(status, productCode, licenseKey, customerId, date, TrialDays,
                                    crc, specialCode);
                                // Add throws on a duplicate or null product code, and the catch
                                // below turns that into MissingLicenseException.
                                ZenvoriaDbLicenseClient.Licenses.Add(productCode, status);
                            }
                        }
                    }
                }
                // A product without a row gives null rather than an exception.
                status = ZenvoriaDbLicenseClient.Licenses.ContainsKey(productId)
                    ? ZenvoriaDbLicenseClient.Licenses[productId]
                    : null;
            }
            catch (Exception ex)
            {
                // Connection, query and decoding failures are all wrapped with the product id, and
                // the original error is kept as the inner exception.
                throw new MissingLicenseException(productId,
                    string.Format("Error fetching licenseinformation for product id {0}", productId), ex);
            }
            return status;
        }

        protected internal override bool ExtendTrialPeriodCore(string productCode, int trialDays)
        {
            bool result = false;

            string currentDate = this.GetCurrentDate();
            string CRC = this.GenerateCrc(productCode + currentDate + trialDays);

            try
            {
                // Reading first makes a load failure throw before any update, and it fills the
                // cache; the returned status is not used.
                this.ReadLicenseCore(productCode);
                using (SqlConnection con = new SqlConnection(this._connectionString))
                {
                    con.Open();

                    SqlCommand cmd = new SqlCommand(
                        "UPDATE System SET D = @date, T = @trial, C = @crc WHERE P = @ProductId", con)
                    {
                        Parameters = {
                          { "@date", SqlDbType.NVarChar },
                          { "@trial", SqlDbType.NVarChar },
                          { "@crc",SqlDbType.NVarChar }
                     }
                    };

                    // Restarts the trial from today's date with the new day count and a checksum
                    // computed for that pair.
                    cmd.Parameters["@date"].Value = HumanBase32.EncodeText(currentDate);
                    cmd.Parameters["@trial"].Value = HumanBase32.EncodeText(trialDays.ToString());
                    cmd.Parameters["@crc"].Value = HumanBase32.EncodeText(CRC);
                    cmd.Parameters.AddWithValue("@ProductId", HumanBase32.EncodeText(productCode));

                    result = (cmd.ExecuteNonQuery() == 1);
                    ZenvoriaDbLicenseClient.Licenses = null;
                }
            }
            catch
            {
                throw;
            }
            return result;
        }

        public void InitTrialLicenseInDatabaseAllProducts(string connectionString, int trialDays)
        {
            var connectionStringTrimmed = this.TrimNull(connectionString);
            this._location = ZendaRaClient.PrivateStorage.Database;
            this._connectionString = connectionStringTrimmed;
            // The fixed codes are always seeded; codes from the product table are added unless
            // already listed or equal to the single code excluded in the condition.
            var productCodes = new List<string>
            {
                "9800",
                "9810",
                "9811",
                "9815",
                "9820",
                "9821",
                "9823",
                "9824",
                "9825",
                "9826",
                "9829"
            };

            try
            {
                using (SqlConnection con = new SqlConnection(this._connectionString))
                {
                    con.Open();

                    SqlCommand cmd = new SqlCommand("SELECT AUPr_Name,AUPr_Code FROM [AUPr_Product] where AUPr_Code <> ''",
                        con);


                    using (SqlDataReader rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            var productCode = rdr["AUPr_Code"].ToString();

                            if (productCode != "9827" && !productCodes.Contains(productCode))
                            {
                                productCodes.Add(productCode);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Errors reading the product table are ignored, so the fixed list is still seeded; an
            // exception from InitLicenseCore stops the loop and propagates.
            foreach (var productCode in productCodes)
            {
                this.InitLicenseCore(productCode, trialDays);
            }
        }

        public string TryGetCustomerIdByProductCode(string productCode)
        {
            LicenseStatusInfo status = this.ReadLicenseCore(productCode);
            // Returns null when the product has no row or the status carries no customer info.
            return status?.CustomerInfo?.CustomerId;
        }

        public void InitTrialLicenseInDatabase(string connectionString, string productCode, int trialDays)
        {
            // The connection string and the product code are cut at the first NUL before use.
            var connectionStringTrimmed = this.TrimNull(connectionString);
            string productCodeTrimmed = this.TrimNull(productCode);
            this._location = ZendaRaClient.PrivateStorage.Database;
            this._connectionString = connectionStringTrimmed;
            this.InitLicenseCore(productCodeTrimmed, trialDays);
        }

        protected internal override string GetCurrentDateCore()
        {
            if (this._today == DateTime.MinValue)
            {
                // With Database storage the date is the SQL Server clock, so trial and expiry
                // checks follow the server rather than the workstation; the first value read is
                // cached on the instance.
                if (this._location != ZendaRaClient.PrivateStorage.File)
                {
                    using (var con = new SqlConnection(this._connectionString))
                    {
                        con.Open();

                        var cmd = new SqlCommand("SELECT GetDate() as Date", con);
                        object d = cmd.ExecuteScalar();
                        if (d != null)
                        {
                            // The server value includes the time of day, which the yyyyMMdd
                            // formatting below drops.
                            this._today = ((DateTime)d);
                        }
                    }
                }
                else
                {
                    this._today = DateTime.Today;
                }
            }

            return this._today.ToString("yyyyMMdd");
        }
    }
}
