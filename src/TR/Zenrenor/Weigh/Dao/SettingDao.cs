/*
 * Stores and reads device configuration rows in a SQLite table, answering every caller with a
 * JSON-serialized Message that carries a result code, a text and, for reads, a payload. save and
 * saveDeviceConfiguration first ask existDeviceConfiguration whether a row with the model's id is
 * present, then route to an UPDATE or an INSERT. Each method builds its own connection from
 * Common.DATABASE_PATH, so no connection is shared between calls. Every bound value passes through
 * parameterValue, which turns null model fields into empty text. getSettings reads the whole table
 * and reports the values of the last row the reader returned.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Models;

namespace TR.Zenrenor.Weigh.Dao
{
    /** Class for Device Configuration methods */
    public class SettingDao
    {

        /// <summary>
        /// Works as an upsert keyed on idDeviceConfiguration: the existence check picks the branch,
        /// and the chosen method's JSON message is returned unchanged to the caller.
        /// </summary>
        public async static Task<string> saveDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            /*Verify exist Device Configuration in database*/
            if (await existDeviceConfiguration(deviceConfiguration))
            {
                // A row with this id exists, so its columns are overwritten in place.
                return await updateDeviceConfiguration(deviceConfiguration);
            }
            else
            {
                // No matching row was found, or the check failed, so a new row is inserted.
                return await createDeviceConfiguration(deviceConfiguration);
            }
        }


        /** Method for verify if exist Device Configuration in database */
        public async static Task<bool> existDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            // Stays false unless the reader yields at least one row; it is also the answer when an
            // exception is caught.
            bool status = false;
            try
            {
                using SqliteConnection database = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                database.Open();
                // The id is bound as a named parameter rather than joined into the SQL text; a
                // null id is bound as empty text, not as SQL NULL.
                SqliteCommand command = new SqliteCommand("SELECT * FROM tcDeviceConfiguration WHERE idDeviceConfiguration = $idDeviceConfiguration;", database);
                command.Parameters.AddWithValue("$idDeviceConfiguration", parameterValue(deviceConfiguration.idDeviceConfiguration));
                SqliteDataReader query = command.ExecuteReader();
                // The loop only needs one row to report a match; any further rows set the same
                // flag again.
                while (query.Read())
                {
                    status = true;
                }
                database.Close();
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or table, reads as "not found", which sends
                // saveDeviceConfiguration down the insert path.
                status = false;
            }
            return status;
        }

        /** Method for create a new Device Configuration in database */
        public async static Task<string> createDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            try
            {
                SqliteConnection database = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                database.Open();
                SqliteCommand cmd = database.CreateCommand();
                // The id column is given NULL here, so the model's idDeviceConfiguration is never
                // written; the stored id comes from the table's own definition.
                cmd.CommandText = "INSERT INTO tcDeviceConfiguration (idDeviceConfiguration,idCommunicationType,idDevice,vName,vPortName,iBaudRate,iParity,iDataBits,iStopBits,iHandshake,vIp,iPort,vEndControl,iStatus,dtCreation,dtLastUpdate) VALUES(NULL,$idCommunicationType,$idDevice,$vName,$vPortName,$iBaudRate,$iParity,$iDataBits,$iStopBits,$iHandshake,$vIp,$iPort,$vEndControl,$iStatus,$dtCreation,$dtLastUpdate);";
                cmd.Parameters.AddWithValue("$idCommunicationType", parameterValue(deviceConfiguration.idCommunicationType));
                cmd.Parameters.AddWithValue("$idDevice", parameterValue(deviceConfiguration.idDevice));
                cmd.Parameters.AddWithValue("$vName", parameterValue(deviceConfiguration.vName));
                cmd.Parameters.AddWithValue("$vPortName", parameterValue(deviceConfiguration.vPortName));
                cmd.Parameters.AddWithValue("$iBaudRate", parameterValue(deviceConfiguration.iBaudRate));
                cmd.Parameters.AddWithValue("$iParity", parameterValue(deviceConfiguration.iParity));
                cmd.Parameters.AddWithValue("$iDataBits", parameterValue(deviceConfiguration.iDataBits));
                cmd.Parameters.AddWithValue("$iStopBits", parameterValue(deviceConfiguration.iStopBits));
                cmd.Parameters.AddWithValue("$iHandshake", parameterValue(deviceConfiguration.iHandshake));
                cmd.Parameters.AddWithValue("$vIp", parameterValue(deviceConfiguration.vIp));
                cmd.Parameters.AddWithValue("$iPort", parameterValue(deviceConfiguration.iPort));
                cmd.Parameters.AddWithValue("$vEndControl", parameterValue(deviceConfiguration.vEndControl));
                cmd.Parameters.AddWithValue("$iStatus", parameterValue(deviceConfiguration.iStatus));
                cmd.Parameters.AddWithValue("$dtCreation", parameterValue(deviceConfiguration.dtCreation));
                cmd.Parameters.AddWithValue("$dtLastUpdate", parameterValue(deviceConfiguration.dtLastUpdate));
                // The returned row count is not read; reaching the next line is what counts as
                // success.
                cmd.ExecuteNonQuery();
                database.Close();
                // The result code from Common.Common is what callers test; the text is only a
                // description.
                return JsonConvert.SerializeObject(new Message<int, String>(Common.Common.CODE_SUCCESS, "Product was saved"));
            }
            catch (Exception ex)
            {
                // Any exception collapses into the error code, and the exception's details are not
                // included in the message.
                return JsonConvert.SerializeObject(new Message<int, String>(Common.Common.CODE_ERROR, "Error in Tare"));
            }
        }

        /** Method for update a Device Configuration in database */
        public async static Task<string> updateDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            try
            {
                SqliteConnection database = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");
                database.Open();
                SqliteCommand cmd = database.CreateCommand();
                // dtCreation is left out of the SET list, so the creation time written at insert
                // survives every update.
                cmd.CommandText = "UPDATE tcDeviceConfiguration SET idCommunicationType = $idCommunicationType,idDevice = $idDevice,vName = $vName,vPortName = $vPortName,iBaudRate = $iBaudRate,iParity = $iParity,iDataBits = $iDataBits,iStopBits = $iStopBits,iHandshake = $iHandshake,vIp = $vIp,iPort = $iPort,vEndControl = $vEndControl,iStatus = $iStatus,dtLastUpdate = $dtLastUpdate WHERE idDeviceConfiguration = $idDeviceConfiguration;";
                cmd.Parameters.AddWithValue("$idCommunicationType", parameterValue(deviceConfiguration.idCommunicationType));
                cmd.Parameters.AddWithValue("$idDevice", parameterValue(deviceConfiguration.idDevice));
                cmd.Parameters.AddWithValue("$vName", parameterValue(deviceConfiguration.vName));
                cmd.Parameters.AddWithValue("$vPortName", parameterValue(deviceConfiguration.vPortName));
                cmd.Parameters.AddWithValue("$iBaudRate", parameterValue(deviceConfiguration.iBaudRate));
                cmd.Parameters.AddWithValue("$iParity", parameterValue(deviceConfiguration.iParity));
                cmd.Parameters.AddWithValue("$iDataBits", parameterValue(deviceConfiguration.iDataBits));
                cmd.Parameters.AddWithValue("$iStopBits", parameterValue(deviceConfiguration.iStopBits));
                cmd.Parameters.AddWithValue("$iHandshake", parameterValue(deviceConfiguration.iHandshake));
                cmd.Parameters.AddWithValue("$vIp", parameterValue(deviceConfiguration.vIp));
                cmd.Parameters.AddWithValue("$iPort", parameterValue(deviceConfiguration.iPort));
                cmd.Parameters.AddWithValue("$vEndControl", parameterValue(deviceConfiguration.vEndControl));
                cmd.Parameters.AddWithValue("$iStatus", parameterValue(deviceConfiguration.iStatus));
                cmd.Parameters.AddWithValue("$dtLastUpdate", parameterValue(deviceConfiguration.dtLastUpdate));
                // Parameters are matched by name, so binding the WHERE id last does not affect the
                // statement.
                cmd.Parameters.AddWithValue("$idDeviceConfiguration", parameterValue(deviceConfiguration.idDeviceConfiguration));
                // The affected-row count is not checked, so the success message follows even when
                // no row had this id.
                cmd.ExecuteNonQuery();
                database.Close();
                return JsonConvert.SerializeObject(new Message<int, String>(Common.Common.CODE_SUCCESS, "Device Configuration was saved"));
            }
            catch (Exception ex)
            {
                // Any exception yields the error code with a fixed text; details are not returned.
                return JsonConvert.SerializeObject(new Message<int, String>(Common.Common.CODE_ERROR, "Error in Device Configuration"));
            }
        }

        /* Method for get Setting */
        public async static Task<string> getSettings()
        {
            // Marks whether at least one row was read; it decides between the "found" and "not
            // found" messages.
            bool status = false;
            // Every field starts as empty text; a column holding NULL also ends up as empty text,
            // because DBNull converts to an empty string.
            string? idDeviceConfiguration = "", idCommunicationType = "", idDevice = "", vName = "", vPortName = "", iBaudRate = "", iParity = "", iDataBits = "", iStopBits = "", iHandshake = "", vIp = "", iPort = "", vEndControl = "", iStatus = "", dtCreation = "", dtLastUpdate = "";
            /** 1. Code: Create a connection to database (initialize database) */
            SqliteConnection database = new SqliteConnection("Data Source=" + Common.Common.DATABASE_PATH + ";");

            /** 2. Code: Open database */
            database.Open();
            // The connection is opened before this block, so a failure while opening reaches the
            // caller as an exception rather than as the error message.
            try
            {
                /** 3. Code: Create a query that return result query in a variable 'query' */
                SqliteDataReader query = new SqliteCommand("SELECT * FROM tcDeviceConfiguration;", database).ExecuteReader();

                /** 4. Code: Reading the results if the query return 1 or more results */
                while (query.Read())
                {
                    // Each row overwrites these variables, so with two rows the values of the
                    // second one read are returned; the SELECT has no ORDER BY, so which row comes
                    // last depends on the reader's order.
                    idDeviceConfiguration = query["idDeviceConfiguration"].ToString();
                    idCommunicationType = query["idCommunicationType"].ToString();
                    idDevice = query["idDevice"].ToString();
                    vName = query["vName"].ToString();
                    vPortName = query["vPortName"].ToString();
                    iBaudRate = query["iBaudRate"].ToString();
                    iParity = query["iParity"].ToString();
                    iDataBits = query["iDataBits"].ToString();
                    iStopBits = query["iStopBits"].ToString();
                    iHandshake = query["iHandshake"].ToString();
                    vIp = query["vIp"].ToString();
                    iPort = query["iPort"].ToString();
                    vEndControl = query["vEndControl"].ToString();
                    iStatus = query["iStatus"].ToString();
                    dtCreation = query["dtCreation"].ToString();
                    dtLastUpdate = query["dtLastUpdate"].ToString();
                    status = true;
                }
                /** 5. Code: Close database */
                database.Close();
                // Zero rows gives CODE_ERROR with "not found", not a success message with empty
                // values.
                if (status)
                {
                    /* Settings. */
                    var setting = new
                    {
                        idDeviceConfiguration = idDeviceConfiguration,
                        idCommunicationType = idCommunicationType,
                        idDevice = idDevice,
                        vName = vName,
                        vPortName = vPortName,
                        iBaudRate = iBaudRate,
                        iParity = iParity,
                        iDataBits = iDataBits,
                        iStopBits = iStopBits,
                        iHandshake = iHandshake,
                        vIp = vIp,
                        iPort = iPort,
                        vEndControl = vEndControl,
                        iStatus = iStatus,
                        dtCreation = dtCreation,
                        dtLastUpdate = dtLastUpdate,
                    };
                    // All values are strings, so a baud rate stored as 9600 is serialized as the
                    // JSON string "9600"; the three-argument Message carries the anonymous object
                    // as its payload.
                    return JsonConvert.SerializeObject(new Message<int, String, dynamic>(Common.Common.CODE_SUCCESS, "Setting was found", setting));
                }
                else
                {
                    // Reached when the table exists but holds no rows.
                    return JsonConvert.SerializeObject(new Message<int, String>(Common.Common.CODE_ERROR, "Setting was not found"));
                }
            }
            catch (Exception ex)
            {
                // Covers failures while querying or reading, such as a missing table or column.
                return JsonConvert.SerializeObject(new Message<int, String>(Common.Common.CODE_ERROR, "Error in Setting"));
            }
        }

        /// <summary>
        /// Entry point for saving: it delegates to saveDeviceConfiguration and, if that throws,
        /// calls it once more; an exception from the second call goes on to the caller.
        /// </summary>
        public async static Task<string> save(DeviceConfiguration deviceConfiguration)
        {
            try
            {
                return await SettingDao.saveDeviceConfiguration(deviceConfiguration);
            }
            catch (Exception ex)
            {
                return await SettingDao.saveDeviceConfiguration(deviceConfiguration);
            }
        }

        /** Value for a query parameter; a missing value is written as an empty text */
        private static object parameterValue(object? value)
        {
            // Gives AddWithValue a non-null value for every parameter: a null vIp, for instance,
            // is stored as empty text rather than as SQL NULL.
            return value ?? "";
        }

    }
}
