/*
 * Pushes the product price list for one price id to a label scale over the network, through one of
 * two vendor drivers chosen by a numeric scale type. Initialise must be called first: it stores
 * the type, address and price id and creates the driver object, which later calls reuse.
 * CheckConnection and SyncDataToScale then branch on the stored type and connect through a private
 * helper. For sync, the scale's PLU memory can first be erased, then GetPluData reads rows from
 * the database and the matching Send method writes them to the scale one by one.
 */
namespace Escales
{
    using System;
    using System.Data.SqlClient;
    using System.Linq;

    public class ScaleConnector
    {
        /// <summary>
        /// scale_type 1 selects the ShtrixM driver and every other value selects CAS. Values 2 to 7
        /// set host type and label language in pairs: 2 and 3 give host type 2, 4 and 5 give 0, 6
        /// and 7 give 1, with the even value English and the odd one Russian. For any other CAS
        /// value the previous _host_type and _lang are kept, so on a first call _host_type stays at
        /// its initial 1.
        /// </summary>
        public void Initialise(byte scale_type, string ip, int price_id)
        {
            this._price_id = price_id;
            if (scale_type == 1)
            {
                this._type = ScaleType.ShtrixM;
            }
            else
            {
                this._type = ScaleType.Cas;
                switch (scale_type)
                {
                    case 2:
                        this._host_type = 2;
                        this._lang = CasLanguage.English;
                        break;
                    case 3:
                        this._host_type = 2;
                        this._lang = CasLanguage.Russian;
                        break;
                    case 4:
                        this._host_type = 0;
                        this._lang = CasLanguage.English;
                        break;
                    case 5:
                        this._host_type = 0;
                        this._lang = CasLanguage.Russian;
                        break;
                    case 6:
                        this._host_type = 1;
                        this._lang = CasLanguage.English;
                        break;
                    case 7:
                        this._host_type = 1;
                        this._lang = CasLanguage.Russian;
                        break;
                }
            }

            this._ip = ip;

            // A driver object is created only while its field is null. Calling Initialise again
            // reuses the existing instance, and one created earlier for the other type stays in
            // its field.
            switch (this._type)
            {
                case ScaleType.ShtrixM:
                    if (this.ShtrixM == null)
                        this.ShtrixM = new AddIn.DrvLPClass();
                    break;
                case ScaleType.Cas:
                    if (this.CasScale == null)
                        this.CasScale = new CAScentre_DLL_printScale.Scale();
                    break;
            }
        }

        /// <summary>
        /// Returns true only when a session could be opened. The ShtrixM session is closed again at
        /// once, and ConnectToCas closes its own session in every case, so no connection stays open
        /// after this call.
        /// </summary>
        public bool CheckConnection()
        {
            switch (this._type)
            {
                case ScaleType.ShtrixM:
                    if (this.ConnectToStrixM())
                    {
                        this.ShtrixM.Disconnect();
                        return true;
                    }
                    return false;
                case ScaleType.Cas:
                    return this.ConnectToCas();
            }

            // Reached only if _type holds neither of the two handled values.
            return true;
        }

        public bool SyncDataToScale(bool with_cleanup)
        {
            switch (this._type)
            {
                case ScaleType.ShtrixM:
                    if (!this.ConnectToStrixM())
                        return false;

                    // The session is disconnected again whether the sync succeeds or throws, as in
                    // CheckConnection.
                    try
                    {
                        if (with_cleanup)
                        {
                            // очищаем все пользовательские плу
                            for (int x = this.ShtrixM.PLUCount, i = 1; i <= x; i++)
                            {
                                // x is read from PLUCount once, before the loop starts. Numbers 1
                                // to x are then each selected and deleted while the count changes;
                                // for example, a count of 3 deletes numbers 1, 2 and 3.
                                this.ShtrixM.PLUNumber = i;
                                this.ShtrixM.DeletePLUData();
                            }
                        }

                        // An exception during the send, such as a failed Convert on a row, reaches
                        // the caller after the finally block has disconnected.
                        return this.SendDataToStrixM();
                    }
                    finally
                    {
                        this.ShtrixM.Disconnect();
                    }
                case ScaleType.Cas:
                    // ConnectToCas only tests that Open succeeds and leaves the driver closed.
                    if (!this.ConnectToCas())
                        return false;

                    if (with_cleanup)
                    {
                        try
                        {
                            // If the clear fails, the method returns false before any PLU is sent.
                            // Close runs in the finally block on both outcomes.
                            this.CasScale.ClearPluAndMsg();
                        }
                        catch
                        {
                            return false;
                        }
                        finally
                        {
                            this.CasScale.Close();
                        }
                    }

                    return this.SendDataToCas();
            }

            return true;
        }

        /// <summary>
        /// Driver instances made in Initialise and reused across calls. Both are null until then,
        /// so Initialise has to run before any other public method.
        /// </summary>
        private AddIn.DrvLPClass ShtrixM = null;
        private CAScentre_DLL_printScale.Scale CasScale = null;

        private ScaleType _type;
        private string _ip;
        private int _price_id;

        private CasLanguage _lang;
        /// <summary>
        /// Written to DeviceInterface on every ShtrixM connect; the CAS path does not read it.
        /// </summary>
        private int _device_interface = 1; // физ. интерфейс (0 - COM, 1 - TCPIP)
        private int _password = 0; // пароль доступа
        /// <summary>
        /// Kept for CAS when Initialise gets a scale type outside 2 to 7; overwritten otherwise.
        /// </summary>
        private int _host_type = 1; // тип cоединения (0 - POS, 1 - WinScale, 2 - Server);
        /// <summary>
        /// Given to the CAS driver on every ConnectToCas; the ShtrixM path uses only the address.
        /// </summary>
        private int _host_port = 20304;

        /// <summary>
        /// Sets interface, address and password on the driver, then calls Connect; a return code of
        /// 0 counts as success. Beep runs whatever Connect returned.
        /// </summary>
        private bool ConnectToStrixM()
        {
            this.ShtrixM.DeviceInterface = this._device_interface;
            this.ShtrixM.LDRemoteHost = this._ip;
            this.ShtrixM.Password = this._password;
            int res = this.ShtrixM.Connect();
            this.ShtrixM.Beep();
            return res == 0;
        }

        /// <summary>
        /// Close runs first so Open starts from a closed driver, and runs again in finally. True
        /// therefore means only that Open succeeded with the current IP, host type and port; the
        /// connection itself is not kept.
        /// </summary>
        private bool ConnectToCas()
        {
            try
            {
                this.CasScale.Close();
                this.CasScale.IP = this._ip;
                this.CasScale.Type = this._host_type;
                this.CasScale.Port = this._host_port;
                this.CasScale.Open();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                this.CasScale.Close();
            }
        }

        /// <summary>
        /// Returns one dictionary per product row, keyed by the aliases plu_code, name, price and
        /// term that both Send methods read. Only products with a price row for the stored price id
        /// and a plu_code above 0 are included, and a missing price or term becomes 0 through
        /// ISNULL. The price id goes in as a SQL parameter, and the context is disposed when the
        /// using block ends.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> GetPluData()
        {
            using (var db = new DBContext(Statics.SqlConnection))
            {
                string query = @"SELECT p.plu_code, p.name, ISNULL(pc.manual_val, 0) AS price, ISNULL(p.term,0) AS term 
                              FROM book.Products AS p
                              INNER JOIN book.ProductPrices AS pc ON pc.product_id=p.id 
                              WHERE pc.price_id=@price_id AND plu_code > 0 ";
                var table = db.GetTableDictionary(query, new SqlParameter[] { new SqlParameter("@price_id", this._price_id) });
                return table;
            }
        }

        private bool SendDataToStrixM()
        {
            var table = this.GetPluData();
            // A null or empty result returns false with nothing written. A sync with cleanup on an
            // empty price list therefore leaves the scale cleared.
            if (table == null || !table.Any())
                return false;

            foreach (var row in table)
            {
                // plu_code serves as both the PLU number and the item code. Tare, group, message
                // and picture numbers are zeroed and the second name line is blanked on each pass,
                // so each entry takes only price, name and shelf life from its row.
                this.ShtrixM.PLUNumber = Convert.ToInt32(row["plu_code"]);
                this.ShtrixM.Price = Convert.ToDecimal(row["price"]);
                this.ShtrixM.Tare = 0;
                this.ShtrixM.ItemCode = Convert.ToInt32(row["plu_code"]);
                this.ShtrixM.NameFirst = Statics.ConvertToGeorgianStrixM(row["name"].ToString());
                this.ShtrixM.NameSecond = "";
                this.ShtrixM.ShelfLife = Convert.ToInt32(row["term"]);
                this.ShtrixM.GroupCode = 0;
                this.ShtrixM.MessageNumber = 0;
                this.ShtrixM.PictureNumber = 0;
                this.ShtrixM.ROSTEST = "";
                this.ShtrixM.SetPLUData();
            }
            
            return true;
        }

        private bool SendDataToCas()
        {
            var table = this.GetPluData();
            if (table == null || !table.Any())
                return false;

            try
            {
                // Fields that no row changes are set once before the loop. pluItemCode and
                // pluNumberMsg are also reset here, but each row overwrites them below.
                this.CasScale.pluName2 = string.Empty;
                this.CasScale.pluStrLogo = string.Empty;
                this.CasScale.pluGroupCode = 0;
                this.CasScale.pluItemCode = 0;
                this.CasScale.pluFixedPrice = 0;
                this.CasScale.pluPrice = 0;
                this.CasScale.pluWeightTare = 0;
                this.CasScale.pluDatePack = 0;
                this.CasScale.pluTimePack = 0;
                this.CasScale.pluDateLife = 0;
                this.CasScale.pluTimeLife = 0;
                this.CasScale.pluNumberMsg = 0;
                this.CasScale.pluNumberLabel = 0;
                this.CasScale.pluNumberBarcode = 0;
                this.CasScale.pluDateCreate = 0;
                this.CasScale.pluTextNumber = 0;
                this.CasScale.pluSYmbol = 0;
                this.CasScale.pluExtPCS = 0;
                this.CasScale.pluExtOrigin = 0;
                this.CasScale.pluExtBar2 = 0;
                this.CasScale.pluExtFixedWeight = 0;
                this.CasScale.pluLP16logoNumber = 0;
                this.CasScale.pluTextMessage = string.Empty;
                this.CasScale.pluNumberMsg = 0;

                foreach (var row in table)
                {
                    // Department 1 and type 1 are fixed for every entry. plu_code fills the PLU
                    // number, the message number and the item code.
                    this.CasScale.pluDept = 1;
                    this.CasScale.pluNumber = Convert.ToUInt32(row["plu_code"]);
                    this.CasScale.pluNumberMsg = Convert.ToUInt32(row["plu_code"]);
                    this.CasScale.pluType = 1;
                    // The stored language picks the name converter: English uses the Latin
                    // mapping, Russian the Cyrillic one.
                    this.CasScale.pluName1 = this._lang == CasLanguage.English ? Statics.ConvertToGeorgianCas(row["name"].ToString()) : Statics.ConvertToGeorgianRusCas(row["name"].ToString());
                    this.CasScale.pluItemCode = Convert.ToUInt32(row["plu_code"]);

                    // конвертируем цену в пригодный для CAS формат
                    double price = Convert.ToDouble(row["price"]);
                    // The price becomes a number with two implied decimal digits: the whole part
                    // is padded to at least four digits and the cents to two, then both are joined
                    // and parsed. Example: 12.5 gives 12 and 0.5, so "0012" + "50" = "001250" and
                    // pluPrice 1250. 12345.67 gives "12345" + "67", which is 1234567.
                    int price_int = (int)price;
                    double price_dec = Math.Round(price - price_int, 2);
                    var price_cas_int = price_int.ToString("D4");
                    var price_cas_dec = Convert.ToInt32(price_dec * 100).ToString("D2");
                    this.CasScale.pluPrice = Convert.ToUInt32(price_cas_int + price_cas_dec);

                    // The term column goes into pluDatePack.
                    this.CasScale.pluDatePack = Convert.ToUInt32(row["term"]);

                    // Each row is sent as soon as its fields are set. If a later row throws, the
                    // catch returns false, but rows already sent stay on the scale.
                    this.CasScale.SendPlu();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
