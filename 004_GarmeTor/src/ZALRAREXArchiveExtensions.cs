/*
 * Extension helpers that close WCF communication objects, build TimeSpans from integers and copy a
 * list of objects into a DataTable whose columns match the item type's properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.ServiceModel;

namespace GarmeTor
{

    #region Miscellaneous Extensions

    static class ArchiveToolExtensions
    {
        /// <summary>
        /// Close communication to archive server.
        /// </summary>
        public static void CloseConnection(this ICommunicationObject myServiceClient)
        {
            // A client that is not open (created, faulted or already closed) is left untouched,
            // neither closed nor aborted.
            if (myServiceClient.State != CommunicationState.Opened)
            {
                return;
            }
            try
            {
                Console.WriteLine(@"About to try closing ICommunicationObject object...");
                myServiceClient.Close();
                Console.WriteLine(@"Successfully closed ICommunicationObject object...");
            }
            catch (CommunicationException commException)
            {
                Console.WriteLine(commException.ToString());
                // Communication and timeout failures during Close are logged, the client is
                // aborted and the error is not passed on.
                myServiceClient.Abort();
            }
            catch (TimeoutException timeoutException)
            {
                Console.WriteLine(timeoutException.ToString());
                myServiceClient.Abort();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                myServiceClient.Abort();
                // Any other exception also aborts the client but is rethrown to the caller.
                throw;
            }
        }


        /// <summary>
        /// Converts int minute values into minutes timespan
        /// </summary>
        /// <param name="value">int to convert to timespan</param>
        /// <returns>timespan</returns>
        public static TimeSpan Minutes(this int value)
        {
            // The TimeSpan constructor normalises overflow, so 90.Minutes() is 1 hour 30 minutes;
            // negative values give negative spans.
            return new TimeSpan(0, 0, value, 0);
        }

        /// <summary>
        /// Converts int hour values into timespan
        /// </summary>
        /// <param name="value">int to convert to timespan</param>
        /// <returns>timespan</returns>
        public static TimeSpan Hours(this int value)
        {
            // 30.Hours() gives 1 day 6 hours.
            return new TimeSpan(0, value, 0, 0);
        }
    }

    #endregion

    public static class EnumerableExtensions
    {
        public static DataTable ToDataTable<T>(this IList<T> data, string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                // A null or empty name yields null instead of a table.
                return null;
            }

            // Columns come from T's declared properties, not from the runtime type of each item.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table;
            using (table = new DataTable())
            {
                table.TableName = tableName;
                foreach (PropertyDescriptor prop in props)
                {
                    // Nullable property types become columns of the underlying type, so an int?
                    // property becomes an Int32 column.
                    table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                }
                foreach (T item in data)
                {
                    DataRow row = table.NewRow();
                    foreach (PropertyDescriptor prop in props)
                    {
                        // Null property values are stored as DBNull, which a DataRow needs for
                        // empty cells.
                        row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
            }
            return table;
        }
    }

}
