/*
 * Builds the archive's CSV index from a list of recorded-call details and writes it next to the
 * ISO layout file under a shared lock. The file also holds the form's logging, event-log and
 * exception-formatting helpers. Media files are opened through the shell on a thread-pool thread,
 * and that thread signals ArcStateItems.AutoEventLoadAudioVideoFileInGrid when the player exits. A
 * cache folder at ArcStateItems._isoReaderOutputLocation is filled by copying files in and emptied
 * by deleting them. The messages grid is paged over the table that GetFilteredDataTable returns,
 * and the page index, page number and button state live in form fields that the load, reload and
 * bind methods set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

using System.Reflection;
using System.Text;

using System.Text.RegularExpressions;

using System.Threading;

using System.Windows.Forms;
using static PelroNo.FileImageInfo;


namespace PelroNo
{
	/// <summary>
	/// Search the archive for recorded calls with specific properties, such as telephone numbers or calling parties
	/// </summary>
	public partial class SRIPArchiveClientForm : Form
	{
        /// <summary>
        /// Writes one header line and then one line per entry. Every field is wrapped in double
        /// quotes and followed by a comma, so each line ends with a trailing comma. A null or empty
        /// list writes no file. The elapsed time is logged on exit whether or not writing throws.
        /// </summary>
        private static void CreateCSVFile(List<ISOIndexFileDetails> list, string indexName)
        {
            #region Create csv file with enumerator.current in every row.

            Stopwatch stopWatch = new Stopwatch();
 

			stopWatch.Start();
			
			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
			{
				if (list != null)
				{
					if (list.Count > 0)
					{
						// The file goes into the folder of ArcStateItems._isoDirectoryLayout,
						// joined with a backslash. For C:\iso\layout.txt, DirectoryName is C:\iso,
						// giving C:\iso\ followed by indexName.
						string filename = string.Concat(new FileInfo(ArcStateItems._isoDirectoryLayout).DirectoryName, '\\', indexName);

						StringBuilder sb = new StringBuilder();
						bool bFirstTime = true;
						string represantationOfCSVLine;
						foreach (ISOIndexFileDetails isoIndexFileDetails in list)
						{
							// The header's lambdas capture this per-iteration local.
							// GetPropertyName only reads the member name from them and never
							// evaluates the value.
							ISOIndexFileDetails isoIndexFileDetailsClosure = isoIndexFileDetails;

							// The header is built once, on the first entry, so its column names
							// come from the same properties that the data rows read.
							if (bFirstTime)
							{
								represantationOfCSVLine = string.Empty;
								// GetPropertyName turns each lambda into the property's name, for
								// example "UserName", so renaming the property renames the column.
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.UserName));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.ExtnNumber));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.CallID));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.CallDateTime));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.FromNumber));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.ToNumber));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.Duration));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.StorageSize));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.Location));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.Comments));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.ExtensionId));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.Md5Hash));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.RecordedFileName));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.FromCallerID));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.ToCallerID));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.DirectionFlag));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.LocLookupDisplay));

								// Literal names are used where the row writes something other than
								// a same-named property: Selected under UploadCall and the media
								// volume under VolumeName. Each literal must stay at the same
								// position as its row value.
								represantationOfCSVLine += string.Format("\"{0}\",", "UploadCall");
								represantationOfCSVLine += string.Format("\"{0}\",", "VolumeName");

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.RecordingId));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.RecordingGuid));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.ScreenRecordingFileName));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.AudioPosition));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.StartPos));
								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.EndPos));

								represantationOfCSVLine += string.Format("\"{0}\",", "Version");

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.MessagesXmlFileName));

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.MessageAttachmentFileName));

								represantationOfCSVLine += string.Format("\"{0}\",", "RecordedCallEntry");

								represantationOfCSVLine += string.Format("\"{0}\",", GetPropertyName(() => isoIndexFileDetailsClosure.VideoCallZipFileName));

								// The header has 30 columns. Each data row below writes 30 fields
								// in the same order, and the two must change together.
								sb.AppendLine(represantationOfCSVLine);
								bFirstTime = false;
							}

							represantationOfCSVLine = string.Empty;
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.UserName);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.ExtnNumber);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.CallID);
							// The date is written as its Ticks count, the number of 100-nanosecond
							// intervals since DateTime's minimum value. This keeps the field free
							// of the machine's date format.
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.CallDateTime.Ticks);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.FromNumber);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.ToNumber);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.Duration);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.StorageSize);
							// A double quote inside a text field is written twice, as the index's
							// reader takes it, so the field's quoting holds.
							represantationOfCSVLine += string.Format("\"{0}\",", EscapeCsvQuotes(isoIndexFileDetails.Location));

							// Comments are collapsed first, so any run of whitespace, including
							// line breaks, becomes one space and a comment cannot split the row
							// across lines. For example, "a\r\n\tb" becomes "a b". Quotes are
							// doubled after that.
							represantationOfCSVLine += string.Format("\"{0}\",", EscapeCsvQuotes(ConvertWhitespaceToSpacesRegex(isoIndexFileDetails.Comments)));

							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.ExtensionId);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.Md5Hash);
							// Only the file name is kept, so C:\cache\call.wav is written as
							// call.wav. A null or empty name gives an empty field, because
							// FileInfo would throw on an empty path.
							represantationOfCSVLine += string.Format("\"{0}\",", string.IsNullOrEmpty(isoIndexFileDetails.RecordedFileName) ? string.Empty : new FileInfo(isoIndexFileDetails.RecordedFileName).Name);

							represantationOfCSVLine += string.Format("\"{0}\",", EscapeCsvQuotes(isoIndexFileDetails.FromCallerID));
							represantationOfCSVLine += string.Format("\"{0}\",", EscapeCsvQuotes(isoIndexFileDetails.ToCallerID));
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.DirectionFlag);
							represantationOfCSVLine += string.Format("\"{0}\",", EscapeCsvQuotes(isoIndexFileDetails.LocLookupDisplay));

							// Selected fills the UploadCall column. The media volume name is the
							// same on every row of one index.
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.Selected);
							represantationOfCSVLine += string.Format("\"{0}\",", ArcStateItems._mediaVolumeName);

							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.RecordingId);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.RecordingGuid);

							// When screen recordings are not downloaded, the field stays empty
							// even if the entry names a file. The empty field is still written so
							// the row keeps its 30 columns.
							if (!ArcStateItems._doNotDownloadScreenRecordingFiles && !string.IsNullOrEmpty(isoIndexFileDetails.ScreenRecordingFileName))
							{
								represantationOfCSVLine += string.Format("\"{0}\",", new FileInfo(isoIndexFileDetails.ScreenRecordingFileName).Name);
							}
							else
							{
								represantationOfCSVLine += string.Format("\"{0}\",", string.Empty);
							}

							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.AudioPosition);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.StartPos);
							represantationOfCSVLine += string.Format("\"{0}\",", isoIndexFileDetails.EndPos);

							represantationOfCSVLine += string.Format("\"{0}\",", AppVersionNumber);

							// One flag, _doNotDownloadMessageFiles, controls both this messages
							// XML column and the attachment column that follows.
							if (!ArcStateItems._doNotDownloadMessageFiles && !string.IsNullOrEmpty(isoIndexFileDetails.MessagesXmlFileName))
							{
								represantationOfCSVLine += string.Format("\"{0}\",", new FileInfo(isoIndexFileDetails.MessagesXmlFileName).Name);
							}
							else
							{
								represantationOfCSVLine += string.Format("\"{0}\",", string.Empty);
							}

							if (!ArcStateItems._doNotDownloadMessageFiles && !string.IsNullOrEmpty(isoIndexFileDetails.MessageAttachmentFileName))
							{
								represantationOfCSVLine += string.Format("\"{0}\",", new FileInfo(isoIndexFileDetails.MessageAttachmentFileName).Name);
							}
							else
							{
								represantationOfCSVLine += string.Format("\"{0}\",", string.Empty);
							}

							// RecordedCallEntry holds the negation of MessageEntry. A message
							// entry writes False and any other entry writes True.
							represantationOfCSVLine += string.Format("\"{0}\",", !isoIndexFileDetails.MessageEntry);

							if (!ArcStateItems._doNotDownloadVideoCallZipFiles && !string.IsNullOrEmpty(isoIndexFileDetails.VideoCallZipFileName))
							{
								represantationOfCSVLine += string.Format("\"{0}\",", new FileInfo(isoIndexFileDetails.VideoCallZipFileName).Name);
							}
							else
							{
								represantationOfCSVLine += string.Format("\"{0}\",", string.Empty);
							}

							sb.AppendLine(represantationOfCSVLine);
						}

                        // The whole text is built in memory and written in one call. If the write
                        // fails, WriteFileOut throws SRIPArchiveClientFormException, which leaves
                        // this method after the finally has logged the exit.
                        WriteFileOut(filename, sb.ToString());
					}
				}
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
			}
            #endregion
        }
		/// <summary>
		/// Returns the member name when the lambda's body is a field or property access, so ()
		/// =&gt; x.CallID gives "CallID". Any other body, such as a method call or a constant,
		/// gives an empty string. The expression is only inspected and never run.
		/// </summary>
		private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
		{
			var expressionBody = propertyExpression.Body as MemberExpression;

			if (null == expressionBody)
			{
				return string.Empty;
			}

			return expressionBody.Member.Name;
		}
        /// <summary>
        /// \s+ matches spaces, tabs and line breaks, so "a  \n b" becomes "a b". Leading and
        /// trailing whitespace also becomes a single space and is not trimmed. Null or empty input
        /// returns an empty string, not null.
        /// </summary>
        private static string ConvertWhitespaceToSpacesRegex(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            value = Regex.Replace(value, @"\s+", " ");
            return value;
        }
        /// <summary>
        /// Doubles each double quote, so say "hi" becomes say ""hi"". Null returns an empty string,
        /// so callers can pass fields that may be unset.
        /// </summary>
        private static string EscapeCsvQuotes(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value.Replace("\"", "\"\"");
        }
        /// <summary>
        /// StreamWriter with only a path creates a missing file and overwrites an existing one.
        /// Because msg already ends with a line break from AppendLine, WriteLine adds one more
        /// after it.
        /// </summary>
        private static void WriteFileOut(string fileName, string msg)
        {
            bool success = true;

            Log.LogWrite("Attempting to create: " + fileName);

            try
            {
                // Writers holding ArcStateItems._writeIndexContentLock take turns, so two index
                // writes cannot interleave in the file.
                lock (ArcStateItems._writeIndexContentLock)
                {
                    try
                    {
                        using (StreamWriter sw = new StreamWriter(fileName))
                        {
                            sw.WriteLine(msg);
                            sw.Flush();
                        }
                    }
                    catch (Exception ex)
                    {
                        success = false;
                        Log.LogWrite("WriteFileOut(StreamWriter) Error: " + ex.Message);

                        // The inner exception is not kept; only its message goes into the
                        // SRIPArchiveClientFormException, after it has been logged.
                        throw new SRIPArchiveClientFormException(ex.Message);
                    }
                }
            }
            finally
            {
                // success is cleared only in the catch, so this finally logs the outcome before
                // the rethrown exception leaves the method.
                if (success)
                {
                    Log.LogWrite("Succeeded creating: " + fileName);
                }
                else
                {
                    Log.LogWrite("Unable to create: " + fileName);
                }
            }
        }
		private static string ErrorMessageString(Exception ex)
		{
			return CreateExceptionDetailMessage(ex);
		}
		/// <summary>
		/// Walks from the outer exception down the InnerException chain and adds one block per
		/// level with type, message and stack trace, outermost first. A null exception gives an
		/// empty string. Otherwise the text starts with two blank lines and an "Exception Details:"
		/// heading.
		/// </summary>
		static string CreateExceptionDetailMessage(Exception errorException)
		{
			List<string> errorList = new List<string>();

			string messageToDisplay = string.Empty;
			while (errorException != null)
			{
				errorList.Add(string.Format("\tException Type: {0}\n\tMessage: {1}\n\tStackTrace:\n\t{2}", errorException.GetType().Name, errorException.Message, errorException.StackTrace));

				errorException = errorException.InnerException;
			}

			if (errorList.Count > 0)
			{
				// Aggregate seeds a builder with the heading, appends each block after an extra
				// newline, and turns the builder into a string in its result selector.
				var message = errorList.Aggregate(new StringBuilder("\r\n\r\nException Details:").AppendLine(),
						(stringBuilder, exceptionDetail) => stringBuilder.AppendLine("\n" + exceptionDetail), stringBuilder => stringBuilder.ToString());

				messageToDisplay += message;
			}
			return messageToDisplay;
		}
		/// <summary>
		/// Each entry in ArcStateItems._transportErrors is prefixed and passed at Warning level.
		/// That overload adds no stack details and writes the message to the log file.
		/// </summary>
		private static void WriteTransportErrorsToEventViewer()
		{
			foreach (var s in ArcStateItems._transportErrors.Select(s => "Transport Error: " + s))
			{
				UpdateEventViewer(s, EventLogEntryType.Warning);
			}
		}
        /// <summary>
        /// Opens the file through the shell (UseShellExecute), so the program associated with its
        /// extension handles it. Starting the process and waiting for it happen on a thread-pool
        /// thread, so the form is not blocked.
        /// </summary>
        private static void StartMovie(string movieFile)
		{
			Stopwatch stopWatch = new Stopwatch();
 

			stopWatch.Start();
			
			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
			{
                #region Start MOVIE PROCESS
                // DirectoryName is null for a root path. In that case no process is created or
                // queued.
                string appPath = new FileInfo(Application.ExecutablePath).DirectoryName;
                if (appPath != null)
				{
					Process process = new Process
					{
						StartInfo = 
						{
							FileName = movieFile,
							UseShellExecute = true,
							CreateNoWindow = true,
							WorkingDirectory = appPath
						}
					};

					// The Process object is handed to StartVideoPlayer, which disposes it once the
					// player has exited.
					ThreadPool.QueueUserWorkItem(StartVideoPlayer, process);
				}
                #endregion
            }
			catch (Exception ex)
			{
				// Errors while building or queueing the process are stored in ArcStateItems._msgs
				// and logged, not rethrown to the caller.
				ArcStateItems._msgs = ErrorMessageString(ex);
				Log.LogWrite(ArcStateItems._msgs);
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
			}

		}
        /// <summary>
        /// Runs on the thread pool. It starts the process, blocks until the process exits and logs
        /// the exit code. Start returns false when no new process is launched, and then there is no
        /// wait. The finally sets AutoEventLoadAudioVideoFileInGrid in every case, including
        /// failure or a non-Process argument, so a waiting thread is released.
        /// </summary>
        private static void StartVideoPlayer(object proc)
		{
			Stopwatch stopWatch = new Stopwatch();
 

			stopWatch.Start();
			
			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			try
			{
				using (Process process = proc as Process)
				{
					if (process != null && process.Start())
					{
						process.WaitForExit(); // Waits here for the process to exit.
						var exitCode = process.ExitCode;
						Log.LogWrite("Exit code: " + exitCode);
					}
				}
			}
			catch (Exception ex)
			{
				Log.LogWrite(ErrorMessageString(ex));
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));

				ArcStateItems.AutoEventLoadAudioVideoFileInGrid.Set();
			}
		}
		/// <summary>
		/// Deletes the top-level files of the cache folder and leaves subfolders alone. A failed
		/// delete is logged as a warning and the loop continues. The counts before and after show
		/// how many files remained. A missing folder does nothing. Errors outside the per-file
		/// delete, such as from GetFiles, are not caught here.
		/// </summary>
		private static void DeleteFilesInCache()
		{
			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
			try
			{
				if (Directory.Exists(ArcStateItems._isoReaderOutputLocation))
				{
					DirectoryInfo di = new DirectoryInfo(ArcStateItems._isoReaderOutputLocation);
					int fileCount = di.GetFiles("*", SearchOption.TopDirectoryOnly).Count();
					string debugInfoUseCount = string.Format("{0} files found in {1}...", fileCount, di.FullName);

					Log.LogWrite(debugInfoUseCount);

					foreach (var fileInfo in di.GetFiles())
					{
						// Attributes are reset first because FileInfo.Delete throws on a read-only
						// file.
						fileInfo.Attributes = FileAttributes.Normal;

						try
						{
							fileInfo.Delete();

							Log.LogWrite("Deleted " + fileInfo.Name + " from cache...");
						}
						catch (Exception ex)
						{
							Log.LogWrite("Warning: " + ex.Message);
						}
					}

					fileCount = di.GetFiles("*", SearchOption.TopDirectoryOnly).Count();

					debugInfoUseCount = string.Format("Now have {0} files in {1}...", fileCount, di.FullName);

					Log.LogWrite(debugInfoUseCount);
				}
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
			}
		}
        /// <summary>
        /// Copies fullName into the cache folder under fileName. Nothing is copied if the folder
        /// does not exist. File.Copy without overwrite throws when the file is already cached, and
        /// that error, like any other, is only logged.
        /// </summary>
        private static void StoreFileInCache(string fileName, string fullName)
		{
			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));
			try
			{
				if (Directory.Exists(ArcStateItems._isoReaderOutputLocation))
				{
					var cacheFile = Path.Combine(ArcStateItems._isoReaderOutputLocation, fileName);
					File.Copy(fullName, cacheFile);

					Log.LogWrite("Cached '" + cacheFile + "'");
				}
			}
			catch (Exception ex)
			{
				Log.LogWrite(ErrorMessageString(ex));
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...", MethodBase.GetCurrentMethod().Name));
			}
		}
		/// <summary>
		/// Returns the page count and passes the row count out through totalRows. A null filtered
		/// table gives 0 rows and 0 pages. Pages round up: 45 rows at a page size of 20 gives 2 + 1
		/// = 3.
		/// </summary>
		private int GetMessageViewerPageAndRowCount(out int totalRows)
		{
			totalRows = 0;

			DataTable dataTable = GetFilteredDataTable();
			if (dataTable != null)
			{
				totalRows = dataTable.Rows.Count;
			}

			int pages = (totalRows / MessageViewerPageSize) + (totalRows % MessageViewerPageSize > 0 ? 1 : 0);

			return pages;
		}
		/// <summary>
		/// Binds the page at the zero-based _currentMessageViewerPageIndex from a freshly filtered
		/// table. It reads the index and the one-based _currentMessageViewerPage and does not
		/// change either. With index 2 and a page size of 20, it skips 40 rows and shows rows 41 to
		/// 60.
		/// </summary>
		private void BindMessageViewerPage(int pages)
		{
			// The first value logged is the number of rows skipped, not a number of pages.
			Log.LogWrite(string.Format("Skip {0} pages: Index: {1} | Page Size: {2} | Current Page: {3}", (_currentMessageViewerPageIndex * MessageViewerPageSize), _currentMessageViewerPageIndex, MessageViewerPageSize, _currentMessageViewerPage));

			DataTable dataTable = GetFilteredDataTable();
			if (dataTable == null)
			{
				return;
			}
			// CopyToDataTable throws InvalidOperationException on an empty sequence, so the page
			// index must be below the page count of the current filtered table.
			var dataSource = new BindingSource
			{
				DataSource = dataTable.AsEnumerable().Skip(_currentMessageViewerPageIndex * MessageViewerPageSize).Take(MessageViewerPageSize).CopyToDataTable(),
				RaiseListChangedEvents = false
			};

			_messagesBindingSource = dataSource;
			if (_messagesBindingSource != null)
			{
				_messagessBindingNavigator.BindingSource = _messagesBindingSource;
				_dgvMessages.DataSource = _messagesBindingSource;
			}

			// update navigation details
			string tsPaging = _arcInternalResourceManager.GetString(_messagesTsPagesLabel.Name + ".Text", Properties.Resources.Culture);

			// The resource is a format string with placeholders for the page and the total. With
			// no pages, or an empty resource, the text is shown unformatted.
			_messagesTsPagesLabel.Text = !string.IsNullOrEmpty(tsPaging) && pages > 0
				? string.Format(tsPaging, _currentMessageViewerPage, pages) : tsPaging;
		}
		// load messages datagrid that will eventually contain ALL messages for messages sub item
		private void LoadFirstMessageViewerPage()
		{
			// Binds the first page of the filtered rows, resets the index to 0 and the page to 1,
			// refreshes the page label and enables navigation only when there is more than one
			// page. A null filtered table leaves the grid and counters as they were.
			DataTable dataTable = GetFilteredDataTable();
			if (dataTable == null)
			{
				return;
			}
			var dataSource = new BindingSource
			{
				DataSource = dataTable.AsEnumerable().Take(MessageViewerPageSize).CopyToDataTable(),
				RaiseListChangedEvents = false
			};

			_messagesBindingSource = dataSource;

			_messagessBindingNavigator.BindingSource = _messagesBindingSource;
			_dgvMessages.DataSource = _messagesBindingSource;

			// The index is zero-based and used in Skip; the page number is one-based and used for
			// display. The two must always move together.
			_currentMessageViewerPageIndex = 0;
			_currentMessageViewerPage = 1;

			int totalRows = dataTable.Rows.Count;

			// we want to update the page information
			int pages =
				(totalRows / MessageViewerPageSize) + (totalRows % MessageViewerPageSize > 0 ? 1 : 0);

			// default resource string: Page {0} of {1}
			string tsPaging = _arcInternalResourceManager.GetString(_messagesTsPagesLabel.Name + ".Text", Properties.Resources.Culture);

			_messagesTsPagesLabel.Text = !string.IsNullOrEmpty(tsPaging) && pages > 0
				? string.Format(tsPaging, _currentMessageViewerPage, pages) : tsPaging;

			// The first, next, previous, last and go-to controls are enabled only when the rows
			// exceed one page. At a page size of 20, 20 rows leaves them disabled and 21 enables
			// them.
			_messagesTsFirstBtn.Enabled = _messagesTsNextBtn.Enabled = _messagesTsPreviousBtn.Enabled = _messagesTsLastBtn.Enabled
				= _messagesTsGoToPageTextBox.Enabled = totalRows > MessageViewerPageSize;

			ResumeMessageViewerGridBindings();
		}
		/// <summary>
		/// Rebinds the current page from a freshly filtered table and recomputes the page count and
		/// button state. It keeps the page index and number as they are, so the index must still
		/// fall inside the new page count.
		/// </summary>
		private void ReloadCurrentMessageViewerPage()
		{
			Log.LogWrite(string.Format("Skip {0} pages: Index: {1} | Page Size: {2} | Current Page: {3}", (_currentMessageViewerPageIndex * MessageViewerPageSize), _currentMessageViewerPageIndex, MessageViewerPageSize, _currentMessageViewerPage));

			DataTable dataTable = GetFilteredDataTable();
			if (dataTable == null)
			{
				return;
			}
			var dataSource = new BindingSource
			{
				DataSource = dataTable.AsEnumerable().Skip(_currentMessageViewerPageIndex * MessageViewerPageSize).Take(MessageViewerPageSize).CopyToDataTable(),
				RaiseListChangedEvents = false
			};

			int totalRows = dataTable.Rows.Count;

			// we want to update the page information
			int pages =
				(totalRows / MessageViewerPageSize) + (totalRows % MessageViewerPageSize > 0 ? 1 : 0);

			_messagesBindingSource = dataSource;

			_messagessBindingNavigator.BindingSource = _messagesBindingSource;
			_dgvMessages.DataSource = _messagesBindingSource;

            // default resource string: Page {0} of {1}
            string tsPaging = _arcInternalResourceManager.GetString(_messagesTsPagesLabel.Name + ".Text", Properties.Resources.Culture);

			_messagesTsPagesLabel.Text = !string.IsNullOrEmpty(tsPaging) && pages > 0
				? string.Format(tsPaging, _currentMessageViewerPage, pages) : tsPaging;

			_messagesTsFirstBtn.Enabled = _messagesTsNextBtn.Enabled = _messagesTsPreviousBtn.Enabled = _messagesTsLastBtn.Enabled
				= _messagesTsGoToPageTextBox.Enabled = totalRows > MessageViewerPageSize;
		}
		/// <summary>
		/// Follows the same steps as LoadFirstMessageViewerPage. After a search changes the filter,
		/// the view returns to page 1 of the new result.
		/// </summary>
		private void LoadSearchResultsInMessageViewerPage()
		{
			DataTable dataTable = GetFilteredDataTable();
			if (dataTable == null)
			{
				return;
			}
			var dataSource = new BindingSource
			{
				DataSource = dataTable.AsEnumerable().Take(MessageViewerPageSize).CopyToDataTable(),
				RaiseListChangedEvents = false
			};

			_messagesBindingSource = dataSource;
			_messagessBindingNavigator.BindingSource = _messagesBindingSource;
			_dgvMessages.DataSource = _messagesBindingSource;

			_currentMessageViewerPageIndex = 0;
			_currentMessageViewerPage = 1;

			int totalRows = dataTable.Rows.Count;

			// we want to update the page information
			int pages =
				(totalRows / MessageViewerPageSize) + (totalRows % MessageViewerPageSize > 0 ? 1 : 0);

			// default resource string: Page {0} of {1}
			string tsPaging = _arcInternalResourceManager.GetString(_messagesTsPagesLabel.Name + ".Text", Properties.Resources.Culture);

			_messagesTsPagesLabel.Text = !string.IsNullOrEmpty(tsPaging) && pages > 0
				? string.Format(tsPaging, _currentMessageViewerPage, pages) : tsPaging;

			_messagesTsFirstBtn.Enabled = _messagesTsNextBtn.Enabled = _messagesTsPreviousBtn.Enabled = _messagesTsLastBtn.Enabled
				= _messagesTsGoToPageTextBox.Enabled = totalRows > MessageViewerPageSize;

			ResumeMessageViewerGridBindings();
		}
		/// <summary>
		/// Filters _messagesDataSource by the search box text on the column chosen in
		/// _tsbSearchDDL, and the column's type name decides how the text is matched. An empty or
		/// whitespace search returns the whole table. The result is null only when the source table
		/// is null or has no rows.
		/// </summary>
		private DataTable GetFilteredDataTable()
		{
			// A selection must exist, because SelectedIndex is used directly as the list index.
			string propName = MessageViewerSearchFieldData[_tsbSearchDDL.SelectedIndex].DataPropertyName;
			string propType = MessageViewerSearchFieldData[_tsbSearchDDL.SelectedIndex].DataTypeName;

			Log.LogWrite("GetFilteredDataTable - DataTypeName: " + propType);

			string searchValue = _messagesTsSearchForTextBox.Text;

			DataTable dtResult = _messagesDataSource;

			DateTime dtStart, dtEnd;
			dtStart = dtEnd = new DateTime();

			if (!string.IsNullOrWhiteSpace(searchValue))
			{
				if (propType.Contains("System.DateTime"))
				{
					// A date search covers the whole day by appending 00:00:00 and 23:59:59 to the
					// typed text. A side that does not parse falls back to MinValue or MaxValue,
					// which leaves that end of the range open.
					if (!DateTime.TryParse(searchValue + " 00:00:00", out dtStart))
					{
						dtStart = DateTime.MinValue;
					}

					if (!DateTime.TryParse(searchValue + " 23:59:59", out dtEnd))
					{
						dtEnd = DateTime.MaxValue;
					}
				}

				// String columns use LIKE with % on both sides and single quotes doubled, so it's
				// becomes '%it''s%'. Dates use #...# literals formatted with the invariant
				// culture, which is how DataTable expressions read them. Any other type compares
				// with = against the text as typed.
				string filterExpression = propType.Contains("System.String")
					? string.Format("{0} like '%{1}%'", propName, searchValue.Replace("'", "''"))
					: propType.Contains("System.DateTime")
						? string.Format(CultureInfo.InvariantCulture, "{0} >= #{1}# AND {0} <= #{2}#", propName, dtStart, dtEnd)
						: string.Format("{0} = {1}", propName, searchValue);

				Log.LogWrite(filterExpression);

				DataRow[] dataRows;
				try
				{
					// A malformed expression raises InvalidExpressionException or a subclass of
					// it, such as SyntaxErrorException or EvaluateException. It is logged and
					// treated as no matches.
					dataRows = _messagesDataSource.Select(filterExpression);
				}
				catch (InvalidExpressionException ex)
				{
					Log.LogWrite("GetFilteredDataTable - " + ex.Message);
					dataRows = new DataRow[0];
				}

				// With no matches, dtResult still points at the full table, so a search that finds
				// nothing shows every message.
				if (dataRows.Any())
				{
					dtResult = dataRows.CopyToDataTable();
				}
			}
			// Null stands for "no rows". A null source table and an empty one both give null here.
			dtResult = dtResult != null && dtResult.Rows.Count > 0 ? dtResult : null;
			return dtResult;
		}
        /// <summary>
        /// Writes to the Windows event log only when the source already exists. Any event-log error
        /// is swallowed, and the message still reaches the log file in the finally.
        /// </summary>
        private static void UpdateEventViewer(string eventMsg)
		{
			try
			{
				if (EventLog.SourceExists(ProductApplicationName))
				{
					EventLog.WriteEntry(ProductApplicationName, eventMsg);
				}
			}
			catch
			{
			}
			finally
			{
				Log.LogWrite(eventMsg);
			}
		}
        /// <summary>
        /// For Error entries, the message is extended with the current call stack. The result goes
        /// to the log file in the finally, even if collecting the stack throws.
        /// </summary>
        private static void UpdateEventViewer(string eventMsg, EventLogEntryType logEntryType)
		{
			try
			{
				if (EventLogEntryType.Error.Equals(logEntryType))
				{
					// get additional information if an error is being logged
					string callStackFrame, callStackDetails;
					GetDetailStackTraceInfo(out callStackFrame, out callStackDetails);

					eventMsg += "\r\n" + callStackFrame + "\r\n" + callStackDetails;
				}
			}
			catch
			{
			}
			finally
			{
				Log.LogWrite(eventMsg);
			}
		}
        private static void GetDetailStackTraceInfo(out string callStackFrame, out string callStackDetails)
		{
			// StackTrace(true) records file, line and column where symbols are available. Frame 0
			// is this method and frame 1 is its caller.
			StackTrace stackTrace = new StackTrace(true);
			callStackFrame = string.Format("Total frames: {0}\r\nCurrent method: {1}\r\nCalling method: {2}", stackTrace.FrameCount, stackTrace.GetFrame(0).GetMethod().Name, stackTrace.GetFrame(1).GetMethod().Name);
			callStackDetails = string.Empty;
			StackFrame[] frames = stackTrace.GetFrames();
			if (frames == null)
			{
				return;
			}

			// Keeps only frames that have a file name and writes one block for each, with file,
			// line, column and method, followed by a separator line.
			callStackDetails = frames.Where(sf => null != sf).Where(sf => !string.IsNullOrEmpty(sf.GetFileName()))
				.Aggregate(callStackDetails, (current, sf) =>
					current + "FN: " + sf.GetFileName() + "\r\nFLN: " + sf.GetFileLineNumber() + "\r\nFCN: " +
					sf.GetFileColumnNumber() +
					"\r\nMethod: " + sf.GetMethod().Name + "\r\n================\r\n");
		}
        /// <summary>
        /// Registers ProductApplicationName as both the source and the log name if it is not
        /// registered yet. It returns false on any error; creating a source needs administrator
        /// rights, for example.
        /// </summary>
        private static bool CreateEventLogSource()
		{
			bool success = true;
			try
			{
				if (!EventLog.SourceExists(ProductApplicationName))
				{
					EventLog.CreateEventSource(ProductApplicationName,
						ProductApplicationName);
				}
			}
			catch
			{
				success = false;
			}

			return success;
		}
		/// <summary>
		/// Loads fileWeNeed into the cache folder and returns the file name the chosen loader
		/// gives. If anything throws, it returns an empty string, and the error is saved in
		/// ArcStateItems._msgs and logged as a warning.
		/// </summary>
		private string LoadISOContentToLocal(string fileWeNeed)
		{
			Stopwatch stopWatch = new Stopwatch();
 

			stopWatch.Start();
			
			Log.LogWrite(string.Format("Enter {0}()...", MethodBase.GetCurrentMethod().Name));

			string currentFilename = string.Empty;

			try
			{
				// Adds a trailing backslash to the shared folder field itself, so C:\cache becomes
				// C:\cache\ and C:\cache\ stays the same.
				if (ArcStateItems._isoReaderOutputLocation.LastIndexOf('\\') != ArcStateItems._isoReaderOutputLocation.Length - 1)
				{
					ArcStateItems._isoReaderOutputLocation += '\\';
				}

				if (!Directory.Exists(ArcStateItems._isoReaderOutputLocation))
				{
					Directory.CreateDirectory(ArcStateItems._isoReaderOutputLocation);
				}

				// The physical-storage loader is chosen when the input file path contains the
				// index CSV name, and file storage otherwise. currentFilename is still empty when
				// it is passed to either one.
				currentFilename = ArcStateItems._isoReaderInputFile.Contains(ArcStateItems._indexCsvFileName)
					? LoadFromPhysicalStorage(fileWeNeed, currentFilename)
					: LoadFromFileStorage(fileWeNeed, currentFilename);
			}
			catch (Exception ex)
			{
				ArcStateItems._msgs = ErrorMessageString(ex);

				UpdateEventViewer(ArcStateItems._msgs, EventLogEntryType.Warning);
			}
			finally
			{
				Log.LogWrite(string.Format("Exit {0}()...{1}", MethodBase.GetCurrentMethod().Name, FormatElapsedTime(stopWatch)));
			}
			return currentFilename;
		}
	}
}
