using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Rendavan.Beans;
using Rendavan.Engine.DataBaseExceptions;
using Rendavan.Gur;
using Rendavan.Util.Log;
using Telrevex.XmlPackageProcessor;
using Rendavan.Environment;
using Rendavan.Egather;

namespace Rendavan.Engine
{
	/// <summary>
	/// Singleton
	/// </summary>
	public class DataBase
	{
		#region Attributes
		/// <summary>
		/// Holds the serialized pair of dictionaries, stored under dbDirectory.
		/// </summary>
		private const string dbFile = "updates.ser";
		private const string SCHEMA229 = "PCDSchema2_29.xsd";
		private const string SCHEMA230 = "PCDSchema2_30.xsd";
        private const string SCHEMA230X = "PCDSchema2_30X.xsd";
        private static DataBase instance = null;

		/// <summary>
		/// Holds updates in every status except CANDIDATE and PICK_LIST. Keys in both dictionaries
		/// are Id followed by Package.Version, e.g. Id "A1" and version "2" give "A12".
		/// </summary>
		private IDictionary updateValues;
		/// <summary>
		/// Holds only CANDIDATE and PICK_LIST updates. The file write in CleanDatabase is deferred
		/// to the next save.
		/// </summary>
		private IDictionary updateValuesTemp;

		private RendavanLogger rendavanLogger = RendavanLogger.Instance;
		private string dbDirectory = Rendavan.Environment.EnvironmentManager.InstallDirectory + "\\session\\";
		#endregion

		#region Constructor
		private DataBase()
		{
			
		}
		#endregion

		#region Properties

		/// <summary>
		/// Singleton property
		/// </summary>
		public static DataBase Instance
		{
			// InitializeDataBase runs once for each new instance. After ShutDownDataBase clears
			// instance, the next access reloads from the file.
			get
			{
				if(instance == null)
				{
					instance = new DataBase();
					instance.InitializeDataBase();
				}
				return instance;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Recover a corrupted database file, a new database file is created
		/// </summary>
		private void RecoverDataBase(string file)
		{
			try
			{
				File.Delete(file);
			}
			catch(Exception e)
			{
				rendavanLogger.Severe("Unable to delete the file", e);
			}
		}

		/// <summary>
		/// Load the database from the stream
		/// </summary>
		private void LoadSerializedDataBase(FileStream file)
		{
			// The stream holds an object array. Index 0 is the final dictionary and index 1 the
			// temporary one, the same order SaveDatabase writes. Any failure deletes the file, so
			// the next start begins empty.
			try
			{
				BinaryFormatter binary = new BinaryFormatter();
				object [] o = (object[]) binary.Deserialize(file);
				updateValues = (Hashtable) o[0];
				updateValuesTemp = (Hashtable) o[1];
				file.Close();

				// Load the XML description file of each update in the updateValues property
				LoadUpdateData();
			}
			catch(Exception e)
			{
				rendavanLogger.Severe("An error ocurred while loading the data base", e);
				// The handle must be released before RecoverDataBase can delete the file. A second
				// Close on a closed FileStream has no effect.
				if (file != null)
					file.Close();
				RecoverDataBase(file.Name);
			}
		}

		private void InitializeDataBase()
		{
			rendavanLogger.Info("Initializing the DataBase from file: " + dbFile);

			try
			{
				updateValues = new Hashtable();
				updateValuesTemp = new Hashtable();

				// Create the session directory is it does not exits
				if(!Directory.Exists(dbDirectory)) Directory.CreateDirectory(dbDirectory);

                // OpenOrCreate makes a zero-length file on first run. Length 0 means nothing was
                // saved yet, so the early return skips the pending-install check and deferred
                // expiry.
                FileStream file = new FileStream (dbDirectory + dbFile, FileMode.OpenOrCreate);

                if(file.Length > 0) /* The database is created */
                    LoadSerializedDataBase(file);
                else
                {
                    file.Close();
                    return;
                }
                // Delete invalid temporal updates
                CleanDatabase();

				// Delete after a success or failure installation attemp and set the status accordingly
				IList updates = GetUpdateWithStatus(UpdateStatus.INSTALL_PENDING);

				// Updates left INSTALL_PENDING by a previous run are resolved by the
				// detect-install check. They end as INSTALL_SUCCESSFUL or INSTALL_FAILED.
				if (updates.Count > 0) // There is a update in INSTALL PENDING
				{
					// Get the update information
					GUR2 gur = new GUR2();
					EgatherParser eGather = EgatherManager.Egather;
					// The list holds clones, not the stored entries, so ChangeStatus can move
					// entries between dictionaries during the loop.
					foreach (Rendavan.Beans.Update up in updates)
					{
						// Each check runs with the working directory set to the update's
						// LocalPath. The previous directory is restored after each update.
						String actualDirectory = System.Environment.CurrentDirectory;
						System.Environment.CurrentDirectory = up.LocalPath;
						// Execute the detect install
						gur.SetXmlDescriptor(up);
						gur.SetEGathererParser(eGather);
						if (gur.EvaluateDetectInstall())
							ChangeStatus(up,UpdateStatus.INSTALL_SUCCESSFUL);
						else
							ChangeStatus(up,UpdateStatus.INSTALL_FAILED);

						System.Environment.CurrentDirectory = actualDirectory;
					}
				}

				// Change the deferred updates status to EXPIRED
				ChangeDeferredStatus();
			}
			catch(Exception e)
			{
				rendavanLogger.Severe("The database could not be initialized.", e);
				throw e;
			}
		}

		/// <summary>
		/// FileMode.Create truncates the file. Errors are only logged, so callers are never told
		/// that a save failed.
		/// </summary>
		private void SaveDatabase()
		{
			FileStream file = null;

			try
			{
                // The order must match the indexes read in LoadSerializedDataBase.
                Hashtable[] all ={ (Hashtable)updateValues, (Hashtable)updateValuesTemp };

                file = new FileStream (dbDirectory + dbFile, FileMode.Create);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(file, all);
					
			}
			catch(Exception e)
			{
				rendavanLogger.Severe ("Error saving the database",e);
			}
			finally
			{
				if(file != null) 
					file.Close();
			}
		}

		/// <summary>
		/// Order matters. Candidates are dropped first, then each Package is cleared so it is not
		/// serialized, then the data is saved.
		/// </summary>
		public void ShutDownDataBase()
		{
			rendavanLogger.Logger.Log (Telrevex.Util.Log.Level.INFO,"Shutting down the DataBase, saving any data into file: "+dbFile);

			try
			{
				CleanDatabase();
				DeleteUpdateXmlInformation();
				SaveDatabase();
			}
			catch(Exception e)
			{
				rendavanLogger.Severe("Error shutting down the database", e);
			}
			finally
			{
				// Cleared even when saving fails, so the next Instance access reloads from disk.
				instance = null;
			}
		}
		/// <summary>
		/// Only CANDIDATE is accepted, and it goes to the temporary dictionary. A duplicate key is
		/// ignored, but the save still happens.
		/// </summary>
		public void Add(Update updateInfo)
		{
			if (updateInfo == null)
				throw new ArgumentNullException("The update information cannot be null");
			if (updateInfo.Status == UpdateStatus.CANDIDATE)
			{
				if (!updateValuesTemp.Contains(updateInfo.Id + updateInfo.Package.Version))
                    updateValuesTemp.Add(updateInfo.Id + updateInfo.Package.Version, updateInfo);
			}
			else
				throw new UpdateStatusNotSupportedException("The status '" + updateInfo.Status + "' is not supported");
			
			SaveDatabase();
		}
		/// <summary>
		/// Removes a update from the Database
		/// </summary>
		public void Delete(Update updateInfo)
		{
			if (updateInfo == null)
				return;
            // The dictionary is chosen by the status on the passed object, not by the stored
            // entry. If the two differ, nothing is removed.
            if (updateInfo.Status == UpdateStatus.CANDIDATE || // If is a candidate
            updateInfo.Status == UpdateStatus.PICK_LIST)     // or pick list update then remove it from the temp update values
                updateValuesTemp.Remove(updateInfo.Id + updateInfo.Package.Version);
            else                                             // Otherwise remove it from the final update values 
                updateValues.Remove(updateInfo.Id + updateInfo.Package.Version);
			
            SaveDatabase();
        }
		/// <summary>
		/// Removes all updates with a candidate status
		/// </summary>
		public void CleanDatabase()
		{
			// Clears only the temporary dictionary and does not save.
			updateValuesTemp.Clear();
        }
		/// <summary>
		/// Change the status of a update
		/// </summary>
		public void ChangeStatus(Update updateInfo, UpdateStatus status)
		{
			if(updateInfo == null)
				throw new ArgumentNullException("The update information cannot be null");
			
			// A status outside CANDIDATE/PICK_LIST moves an entry from temp to final, and those
			// two move it back. A key in neither dictionary changes nothing and skips the save.
			if(updateValuesTemp.Contains(updateInfo.Id + updateInfo.Package.Version)) // If the update is in the Temporary database
			{
				if(status == UpdateStatus.CANDIDATE || status == UpdateStatus.PICK_LIST) // If the new status is candidate or pick list
				{
					// When the key is in both dictionaries, the status is not changed. Only a
					// DECLINED final entry is dropped.
					if (updateValues.Contains(updateInfo.Id + updateInfo.Package.Version))
						// Check if the status of the updInfo is declined
						ManageDeclined(updateInfo);
					else
					{
						((Rendavan.Beans.Update)updateValuesTemp[updateInfo.Id + updateInfo.Package.Version]).Status = status;
						updateInfo.Status = status;
					}
				}
				else
				{
					((Rendavan.Beans.Update)updateValuesTemp[updateInfo.Id + updateInfo.Package.Version]).Status = status;
					updateInfo.Status = status;

					if (updateValues.Contains(updateInfo.Id + updateInfo.Package.Version))
	                    updateValues.Remove(updateInfo.Id + updateInfo.Package.Version);
	                // The passed object itself is stored, not the entry taken from temp.
	                updateValues.Add(updateInfo.Id + updateInfo.Package.Version, updateInfo);

					updateValuesTemp.Remove(updateInfo.Id + updateInfo.Package.Version);
				}
				SaveDatabase();
			}
			else if (updateValues.Contains(updateInfo.Id + updateInfo.Package.Version)) // The update exist in the final database
			{
				if (status == UpdateStatus.CANDIDATE || status == UpdateStatus.PICK_LIST) // Move it back to the temporary database
				{
					((Rendavan.Beans.Update)updateValues[updateInfo.Id + updateInfo.Package.Version]).Status = status;
					updateInfo.Status = status;

					if (updateValuesTemp.Contains(updateInfo.Id + updateInfo.Package.Version))
						updateValuesTemp.Remove(updateInfo.Id + updateInfo.Package.Version);
					updateValuesTemp.Add(updateInfo.Id + updateInfo.Package.Version, updateInfo);

					updateValues.Remove(updateInfo.Id + updateInfo.Package.Version);
				}
				else
				{
					((Rendavan.Beans.Update)updateValues[updateInfo.Id + updateInfo.Package.Version]).Status = status;
					updateInfo.Status = status;
				}
				SaveDatabase();
			}
        }

		/// <summary>
		/// If the update information exist, check if the actual status is declined, if so the it is removed
		/// </summary>
		private void ManageDeclined(Update updateInfo)
		{
			try
			{
				// Exceptions are swallowed, for example when the stored value is null.
				if(((Update) updateValues[updateInfo.Id+updateInfo.Package.Version]).Status == UpdateStatus.DECLINED)
					updateValues.Remove(updateInfo.Id+updateInfo.Package.Version);
            }
            catch (System.Exception) { }
        }
		/// <summary>
		/// Checks the updates in the database, if a deferred updates has a deferred date less than the current date
		/// the status for that deferred date is changed to expired.
		/// </summary>
		public void ChangeDeferredStatus()
		{
            IList updates = GetUpdateWithStatus (UpdateStatus.DEFERRED);

            foreach (Update up in updates)
            {
                // DeferredDate is in ticks. Valid_TimeSpan is read as days: with "7", the update
                // expires once DeferredDate plus 7 days is before now. Double.Parse uses the
                // current culture and throws on a non-number.
                DateTime date = new DateTime(up.DeferredDate);
				if (DateTime.Compare(date.AddDays(Double.Parse(EnvironmentManager.Instance.Valid_TimeSpan)), DateTime.Now)< 0)
					ChangeStatus(up, UpdateStatus.EXPIRED);
			}
        }
		/// <summary>
		/// Removes all the updates with a expired or not supported status
		/// </summary>
		public void DeleteExpiredAndNotSupportedUpdates()
		{
			try
			{
				IList expiredUpdates = GetUpdateWithStatus(UpdateStatus.EXPIRED);
                IList notSupported = GetUpdateWithStatus (UpdateStatus.NOT_SUPPORTED );
                // Copied into a separate list because Delete removes from the dictionaries. Both
                // statuses are looked up in the final dictionary.
                ArrayList allExpired = new ArrayList ( expiredUpdates );
                allExpired.AddRange ( notSupported );
                foreach (Update up in allExpired) Delete(up);

	}
	catch(Exception e)
	{
				rendavanLogger.Severe("Cannot delete expired and not supported updates", e);
	}
		}
		/// <summary>
		/// Set the install date of a update
		/// </summary>
		public void ChangeInstallDate(Update updateInfo)
		{
            // Only the final dictionary is searched. An update missing from it is silently
            // ignored.
            if (updateValues.Contains(updateInfo.Id + updateInfo.Package.Version))
            {
                rendavanLogger.Info(" Change install date to: " + updateInfo.InstallDate);
                ((Update)updateValues[updateInfo.Id + updateInfo.Package.Version]).InstallDate = updateInfo.InstallDate;
                SaveDatabase();
            }
        }

		/// <summary>
		/// Returns the update information. If the update does not exist an error is generated.
		/// </summary>
		public Update GetUpdate(Update updateInfo)
		{
			if(updateInfo == null)
				throw new ArgumentNullException("The update information cannot be null");

			Update up = null;

			// The temporary dictionary wins when a key is in both. The caller gets a clone, so
			// changing it does not change stored data.
			if (updateValuesTemp.Contains(updateInfo.Id + updateInfo.Package.Version))
				up = updateValuesTemp[updateInfo.Id + updateInfo.Package.Version] as Update;
			else
				if (updateValues.Contains(updateInfo.Id+updateInfo.Package.Version))
                    up = updateValues[updateInfo.Id + updateInfo.Package.Version] as Update;

			if(up == null)
				throw new UpdateNotFoundException("The update "+ updateInfo+ "' was not found in the database");
			
			return   up.CloneUpdate();
		}
		public IList GetUpdateWithStatus(UpdateStatus status)
		{
			IList lst = new ArrayList();
            IDictionary values;

			// CANDIDATE and PICK_LIST are searched only in temp, all other statuses only in final.
			if (status == UpdateStatus.CANDIDATE || status == UpdateStatus.PICK_LIST)
                values = updateValuesTemp;
            else
                values = updateValues;
			
			foreach (DictionaryEntry d in values)			
			{
				Update upd = (Update) d.Value;
                if (upd.Status.Equals (status)) lst.Add(upd.CloneUpdate());
            }
			return lst;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Load the all the update data
		/// </summary>
		private void LoadUpdateData()
		{
			if(updateValues == null)
			{
				rendavanLogger.Info("There is no data to load");
				return;
            }

			foreach (DictionaryEntry d in this.updateValues)			
			{
				Update up = (Update) d.Value;
				if(up == null)
				{
                    // Something is bad.. missign data
                    continue;
				}
				try
				{					
					String xmlData = up.LocalPath+up.FileName;
					// Concatenating null strings yields "", never null, so the practical test is
					// the length. Paths shorter than 2 characters are skipped.
					if(xmlData == null || xmlData.Trim().Length < 2)
                    {
						continue;
					}

					rendavanLogger.Severe("Loading the Update: "+xmlData);

					// Load the descriptor info
					PackageProcessor p = new PackageProcessor();					
					p.File = xmlData;					
					p.LoadFromFile();
				
					string schema;

					// ToUpper lets "230x" match. "200" shares the 2.29 schema. An unknown version
					// leaves Schema as the install directory alone.
					switch(p.Package.PCDDescriptorVersion.ToUpper())
					{
						case "200":
							schema = SCHEMA229;
							break;
						case "229":
							schema = SCHEMA229;
							break;
						case "230":
							schema = SCHEMA230;
							break;
                        case "230X":
                            schema = SCHEMA230X;
                            break;
                        default:
							schema = "";
							break;
					}

					p.Schema = Rendavan.Environment.EnvironmentManager.InstallDirectory + schema;
					// Rebuilt from the XML file on every load, since DeleteUpdateXmlInformation
					// clears it before saving.
					up.Package = p.Package;
                

				}
				catch(Exception e)
				{
					rendavanLogger.Severe("Unable to load the update" + up.LocalPath + up.FileName, e);
				}
			}

		}

        /// <summary>
        /// Clears Package so the descriptor is not persisted. LoadUpdateData restores it on the
        /// next load.
        /// </summary>
        private void DeleteUpdateXmlInformation()
        {
            foreach (DictionaryEntry d in this.updateValues)
            {
                Update up = (Update)d.Value;
                if(up == null)
                    // Something is bad.. missign data
                    continue;

                rendavanLogger.Severe("Processing the Update: " + up.Id);

                up.Package = null;
            }

        }

        /// <summary>
        /// Adds the given updates that are not yet in the final database
        /// </summary>
        /// <param name="updArr"></param>
        public void ReloadUpdates(Update[] updArr)
        {
            // Existing keys keep their stored entry. Nothing is saved here. A null array or a null
            // Package throws.
            foreach (Update up in updArr)
            {
                if(!updateValues.Contains(up.Id+up.Package.Version))
                    updateValues.Add(up.Id+up.Package.Version, up);
            }
        }
        #endregion
    }
}
