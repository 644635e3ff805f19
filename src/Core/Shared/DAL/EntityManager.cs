/*
 * Keeps one process-wide SQLite connection to database.db3 in the library folder, creates the
 * tables on startup, and restores REST credentials from the stored Settings row. SynchronizeData
 * is the main flow. It ensures the tables and image folder exist, uploads pending local changes,
 * and stops if any remain. It then logs in for either a full or a delta data set and copies farm
 * and user details into Settings. It writes the entities, falling back to row-by-row saving when a
 * full sync fails, downloads missing images, and finally stores LatestSync. Uploads are kept to
 * one pass at a time by a static flag guarded by SyncRoot.
 */
namespace NordeRex.Core.Shared.DAL
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using NordeRex.Core.Shared.DAL.Model;
    using NordeRex.Core.Shared.SAL;
    using SQLite;

    /// <summary>
    /// Singleton with a private constructor; model classes such as AnimalType reach the database
    /// through Instance.Db.
    /// </summary>
    public sealed class EntityManager
    {
        /// <summary>
        /// Created by the static initializer, so the constructor, with its table creation and
        /// credential restore, has run by the first read of Instance.
        /// </summary>
        private static volatile EntityManager _instance = new EntityManager();

        /// <summary>
        /// Shared lock for the double-checked creation in Instance and for the check-and-set of the
        /// upload flag.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Static guard against a second upload pass starting while one is running; it is checked and
        /// set under SyncRoot.
        /// </summary>
        private static bool _isUpdatingInBackground;

        /// <summary>
        /// The one connection shared by all callers; it stays null until Db is first read.
        /// </summary>
        private SQLiteConnection _db;

        public static EntityManager Instance
        {
            get
            {
                // The unlocked test keeps the lock off the common path, and the second test inside
                // the lock stops two threads from both constructing an instance.
                if (EntityManager._instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (EntityManager._instance == null)
                        {
                            EntityManager._instance = new EntityManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Tables must exist before Settings is queried, or the read would fail on a new database.
        /// Credentials are restored only when the stored user ID is above zero and both username
        /// and password are non-blank; otherwise RestApiClient is left as it is.
        /// </summary>
        private EntityManager()
        {
            this.EnsureTables();

            // Only the first row is read; an empty table, as on first launch, gives null and skips
            // the credential restore.
            Settings setting = Db.Table<Settings>().FirstOrDefault();

            if ((setting != null) && (setting.UserID > 0))
            {
                if (!String.IsNullOrWhiteSpace(setting.Username) && !String.IsNullOrWhiteSpace(setting.Password))
                {
                    RestApiClient.SetCredentials(setting.Username, setting.Password);
                }
            }

            // Clears the static upload guard whenever an instance is constructed.
            EntityManager._isUpdatingInBackground = false;
        }

        private string DbPath
        {
            get
            {
                // A fixed file name in the library folder, so each launch opens the same database.
                return Path.Combine(NordeRexPath.Library, "database.db3");
            }
        }

        public SQLiteConnection Db
        {
            get
            {
                // The connection is opened lazily on first use, in serialized (full mutex) mode,
                // sqlite-net's default, so SQLite allows this one connection to be shared across
                // threads.
                if (this._db == null)
                {
                    // The false argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime
                    // columns such as LatestSync are stored as text rather than as ticks.
                    this._db = new SQLiteConnection(this.DbPath, false);
                }

                return this._db;
            }
        }

        /// <summary>
        /// sqlite-net's CreateTable creates missing tables and adds missing columns without
        /// dropping rows, which is why SynchronizeData can run this again before every sync.
        /// </summary>
        private void EnsureTables()
        {
            Db.RunInTransaction(() =>
            {
                Db.CreateTable<Settings>();
                Db.CreateTable<User>();
                Db.CreateTable<Farm>();
                Db.CreateTable<AnimalGender>();
                Db.CreateTable<AnimalType>();
                Db.CreateTable<CageRange>();
                Db.CreateTable<Death>();
                Db.CreateTable<Diagnose>();
                Db.CreateTable<DiagnoseAnimalGender>();
                Db.CreateTable<DiagnosePreparation>();
                Db.CreateTable<FarmPreparation>();
                Db.CreateTable<FarmPreparationWaste>();
                Db.CreateTable<Hall>();
                Db.CreateTable<Termination>();
                Db.CreateTable<Treatment>();
                Db.CreateTable<TreatmentStep>();
                Db.CreateTable<TreatmentOutcome>();
                Db.CreateTable<FodderUsage>();
                Db.CreateTable<FarmTask>();
                Db.CreateTable<Weighing>();
            });
        }

        /// <summary>
        /// Needed before any image is written; CreateDirectory does nothing when the folder already
        /// exists.
        /// </summary>
        private void EnsurePaths()
        {
            Directory.CreateDirectory(NordeRexPath.ImagePath);
        }

        /// <summary>
        /// Clears the downloaded data before a full sync in one transaction, so a failure leaves
        /// every table as it was. Settings and FodderUsage are not in the list, so the stored login
        /// settings and fodder-usage rows survive.
        /// </summary>
        public void DeleteAllEntities()
        {
            Db.RunInTransaction(() =>
            {
                Db.DeleteAll<User>();
                Db.DeleteAll<Farm>();
                Db.DeleteAll<AnimalGender>();
                Db.DeleteAll<AnimalType>();
                Db.DeleteAll<CageRange>();
                Db.DeleteAll<Death>();
                Db.DeleteAll<Diagnose>();
                Db.DeleteAll<DiagnoseAnimalGender>();
                Db.DeleteAll<DiagnosePreparation>();
                Db.DeleteAll<FarmPreparation>();
                Db.DeleteAll<FarmPreparationWaste>();
                Db.DeleteAll<Hall>();
                Db.DeleteAll<Termination>();
                Db.DeleteAll<Treatment>();
                Db.DeleteAll<TreatmentStep>();
                Db.DeleteAll<TreatmentOutcome>();
                Db.DeleteAll<FarmTask>();
                Db.DeleteAll<Weighing>();
            });
        }

        /// <summary>
        /// Returns the path only when the file is already on disk and null otherwise; the download
        /// loops use it as their "already cached" test. For example, media ID 42 maps to
        /// media_42.png in the image folder.
        /// </summary>
        public string GetMediaImage(int mediaId)
        {
            var mediaFile = Path.Combine(NordeRexPath.ImagePath, String.Format("media_{0}.png", mediaId));

            if (!File.Exists(mediaFile))
            {
                return null;
            }

            return mediaFile;
        }

        /// <summary>
        /// Media IDs of zero or less mean no image and are skipped. Images already on disk are kept
        /// as they are, and an empty byte array counts as no image. A write failure is logged and
        /// the loop moves on, so one bad image does not stop the rest.
        /// </summary>
        public void DownloadImagesForDiagnoses()
        {
            foreach (Diagnose diagnose in Diagnose.GetDiagnoses())
            {
                var mediaId = diagnose.MediaID;

                if (mediaId <= 0)
                {
                    continue;
                }

                var media = GetMediaImage(mediaId);

                if (media != null)
                {
                    continue;
                }

                var image = RestDiagnose.GetImage(mediaId, 640);

                if (image.Length == 0)
                {
                    continue;
                }

                var mediaFile = Path.Combine(NordeRexPath.ImagePath, String.Format("media_{0}.png", mediaId));
                System.Console.WriteLine("Trying to write file: " + mediaFile);

                if (!ByteArrayToFile(mediaFile, image))
                {
                    System.Console.WriteLine("Failed!");
                    continue;
                }
            }
        }

        /// <summary>
        /// Works like the diagnose loop, but GetAnimalTypes returns only rows with Selected = 1, so
        /// unselected types get no image.
        /// </summary>
        public void DownloadImagesForAnimalType()
        {
            foreach (AnimalType animalType in AnimalType.GetAnimalTypes())
            {
                var mediaId = animalType.MediaID;

                if (mediaId <= 0)
                {
                    continue;
                }

                var media = GetMediaImage(mediaId);

                if (media != null)
                {
                    continue;
                }

                var image = RestAnimalType.GetImage(mediaId);

                if (image.Length == 0)
                {
                    continue;
                }

                var mediaFile = Path.Combine(NordeRexPath.ImagePath, String.Format("media_{0}.png", mediaId));
                System.Console.WriteLine("Trying to write file: " + mediaFile);

                if (!ByteArrayToFile(mediaFile, image))
                {
                    System.Console.WriteLine("Failed!");
                    continue;
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. Any exception is logged and turned into
        /// false, so the calling loop can continue with the next image.
        /// </summary>
        private bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(byteArray, 0, byteArray.Length);
                    fileStream.Close();
                    return true;
                }
            }
            catch (Exception exception)
            {
                System.Console.WriteLine("Exception caught in process: {0}", exception);
            }

            return false;
        }

        /// <summary>
        /// Checks nine entity types in turn and stops at the first one that has unsynced rows.
        /// SynchronizeData calls this both before and after uploading.
        /// </summary>
        public bool HasUnsyncedItems()
        {
            if (TreatmentStep.GetAllUnsynced().Any())
            {
                return true;
            }

            if (Treatment.GetAllUnsynced().Any())
            {
                return true;
            }

            if (Death.GetAllUnsynced().Any())
            {
                return true;
            }

            if (Termination.GetAllUnsynced().Any())
            {
                return true;
            }

            if (FodderUsage.GetAllUnsynced().Any())
            {
                return true;
            }

            if (FarmPreparation.GetAllUnsynced().Any())
            {
                return true;
            }

            if (FarmPreparationWaste.GetAllUnsynced().Any())
            {
                return true;
            }

            if (FarmTask.GetAllUnsynced().Any())
            {
                return true;
            }

            if (Weighing.GetAllUnsynced().Any())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns at once if another upload is already running. The flag is cleared again even
        /// when an upload throws.
        /// </summary>
        public void UploadAllUnsyncedEntities()
        {
            // The test and the set happen under one lock, so two threads cannot both get past the
            // guard.
            lock (SyncRoot)
            {
                if (EntityManager._isUpdatingInBackground)
                {
                    return;
                }

                EntityManager._isUpdatingInBackground = true;
            }

            // An exception from one type propagates to the caller, and the types after it are not
            // uploaded in this pass.
            try
            {
                FodderUsage.UploadAllUnsynced();
                FarmPreparation.UploadAllUnsynced();
                FarmPreparationWaste.UploadAllUnsynced();
                TreatmentStep.UploadAllUnsynced();
                Treatment.UploadAllUnsynced();
                Termination.UploadAllUnsynced();
                Death.UploadAllUnsynced();
                FarmTask.UploadAllUnsynced();
                Weighing.UploadAllUnsynced();
            }
            finally
            {
                EntityManager._isUpdatingInBackground = false;
            }
        }

        /// <summary>
        /// Compares the minutes since the stored LatestSync with
        /// Constants.MinutesBeforeDataRefresh. For example, with a threshold of 60 and a last sync
        /// 90 minutes ago, 90 &gt; 60 gives true; exactly 60 minutes gives false.
        /// </summary>
        public bool ShouldDownloadFreshData()
        {
            var settings = Settings.GetSettings();

            return (DateTime.Now - settings.LatestSync).TotalMinutes > Constants.MinutesBeforeDataRefresh;
        }

        /// <summary>
        /// Returns false, with server data untouched, when pending uploads remain or when login
        /// returns null. Returns true once the entities, images and LatestSync are saved. A delta
        /// sync sends the stored LatestSync to Login; a full sync sends null.
        /// </summary>
        public bool SynchronizeData(Settings settings, bool onlyDelta = false)
        {
            // Run on every sync, so a fresh install or a newly added model table works without a
            // restart.
            this.EnsureTables();
            this.EnsurePaths();

            if (this.HasUnsyncedItems())
            {
                this.UploadAllUnsyncedEntities();
            }

            // Checked again because the upload pass may leave rows behind, for example when
            // another pass is running and the call returns at once. Stopping here keeps a full
            // sync's DeleteAllEntities from wiping local rows that were never uploaded.
            if (this.HasUnsyncedItems())
            {
                return false;
            }

            DateTime? latestSync;

            if (onlyDelta)
            {
                latestSync = settings.LatestSync;
            }
            else
            {
                latestSync = null;
            }

            LoginWrapper loginWrapper = RestUser.Login(settings.CHRNumber, settings.Locale, latestSync);

            if (loginWrapper == null)
            {
                return false;
            }

            try
            {
                // The farm's numeric CHR number is formatted with the invariant culture before
                // comparing, so 12345 becomes "12345". No match leaves the farm settings
                // unchanged, and more than one match makes SingleOrDefault throw into the catch
                // below.
                Farm farm = loginWrapper.FarmList.SingleOrDefault(x => x.CHRNumber.ToString(System.Globalization.CultureInfo.InvariantCulture) == settings.CHRNumber);

                if ((farm != null))
                {
                    settings.FarmID = farm.FarmID;
                    settings.UsesRows = farm.UsesRows;
                    settings.IsRowNumeric = farm.IsRowNumeric;
                    settings.IsHallNumeric = farm.IsHallNumeric;
                    settings.RememberLocation = farm.RememberLocation;
                }

                if ((loginWrapper.User != null))
                {
                    settings.UserID = loginWrapper.User.UserID;
                    settings.IsAdministrator = loginWrapper.User.IsAdministrator;
                }

                // Saved before the entity writes, so the farm and user IDs persist even if saving
                // the entities fails.
                settings.Save();

                if (onlyDelta)
                {
                    // A delta sync upserts over the existing rows; a full sync empties the tables
                    // first and then bulk-inserts.
                    this.SaveDeltaLoginWrapperInTransaction(loginWrapper);
                }
                else
                {
                    this.DeleteAllEntities();
                    this.SaveLoginWrapperInTransaction(loginWrapper);
                }
            }
            catch (Exception exception)
            {
                // A delta failure is rethrown with no fallback, and LatestSync stays unchanged
                // because it is only written at the end.
                if (onlyDelta)
                {
                    throw exception;
                }

                // sqlite-net rolls back the failed transaction, so the tables are cleared again
                // and rows are saved one at a time. Rows that fail are reported together in one
                // exception; if none fail, the sync continues as a success.
                this.DeleteAllEntities();
                var errors = this.SaveLoginWrapperSlowWithLogging(loginWrapper);
                if (errors.Any())
                {
                    throw new LoginWrapperException(errors, exception);
                }
            }

            // Runs after the entities are saved, so GetDiagnoses and GetAnimalTypes read the
            // freshly stored rows.
            this.DownloadImagesForDiagnoses();
            this.DownloadImagesForAnimalType();

            // Write the latest sync after media download, forcing next sync to be fresh
            settings.LatestSync = loginWrapper.LatestSync;
            settings.Save();
            return true;
        }

        /// <summary>
        /// Relies on the tables being empty: a duplicate primary key makes InsertAll throw, which
        /// rolls back the whole transaction and sends SynchronizeData down the slow path. Treatment
        /// steps are nested inside each Treatment, so they are written by walking TreatmentList.
        /// </summary>
        private void SaveLoginWrapperInTransaction(LoginWrapper loginWrapper)
        {
            this.Db.RunInTransaction(() =>
            {
                this.Db.InsertOrReplace(loginWrapper.User);

                this.Db.InsertAll(loginWrapper.FarmList);
                this.Db.InsertAll(loginWrapper.AnimalGenderList);
                this.Db.InsertAll(loginWrapper.AnimalTypeList);
                this.Db.InsertAll(loginWrapper.CageRangeList);
                this.Db.InsertAll(loginWrapper.DeathList);
                this.Db.InsertAll(loginWrapper.DiagnoseList);
                this.Db.InsertAll(loginWrapper.DiagnoseAnimalGenderList);
                this.Db.InsertAll(loginWrapper.DiagnosePreparationList);
                this.Db.InsertAll(loginWrapper.FarmPreparationList);
                this.Db.InsertAll(loginWrapper.HallList);
                this.Db.InsertAll(loginWrapper.TerminationList);
                this.Db.InsertAll(loginWrapper.TreatmentList);
                this.Db.InsertAll(loginWrapper.TreatmentOutcomeList);
                this.Db.InsertAll(loginWrapper.TaskList);
                this.Db.InsertAll(loginWrapper.UserList);

                foreach (Treatment treatment in loginWrapper.TreatmentList)
                {
                    treatment.TreatmentSteps.ForEach(x => this.Db.InsertOrReplace(x));
                }
            });
        }

        /// <summary>
        /// Upserts every received row by primary key in one transaction; local rows missing from
        /// the response are left untouched.
        /// </summary>
        private void SaveDeltaLoginWrapperInTransaction(LoginWrapper loginWrapper)
        {
            this.Db.RunInTransaction(() =>
            {
                this.Db.InsertOrReplace(loginWrapper.User);

                loginWrapper.FarmList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.AnimalGenderList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.AnimalTypeList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.CageRangeList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.DeathList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.DiagnoseList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.DiagnoseAnimalGenderList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.DiagnosePreparationList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.FarmPreparationList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.HallList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.TerminationList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.TreatmentList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.TreatmentOutcomeList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.TaskList.ForEach(x => this.Db.InsertOrReplace(x));
                loginWrapper.UserList.ForEach(x => this.Db.InsertOrReplace(x));

                foreach (Treatment treatment in loginWrapper.TreatmentList)
                {
                    treatment.TreatmentSteps.ForEach(x => this.Db.InsertOrReplace(x));
                }
            });
        }

        /// <summary>
        /// Uses no transaction, so each row is saved on its own. A failing row is recorded as
        /// "Type: X, ID: n" and the loop goes on. An empty list means every row was written.
        /// </summary>
        private List<string> SaveLoginWrapperSlowWithLogging(LoginWrapper loginWrapper)
        {
            var errors = new List<string>();

            this.Db.InsertOrReplace(loginWrapper.User);

            loginWrapper.FarmList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: Farm, ID: {0}", x.FarmID)); } });
            loginWrapper.AnimalGenderList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: AnimalGender, ID: {0}", x.AnimalGenderID)); } });
            loginWrapper.AnimalTypeList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: AnimalType, ID: {0}", x.AnimalTypeID)); } });
            loginWrapper.CageRangeList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: CageRange, ID: {0}", x.CageRangeID)); } });
            loginWrapper.DeathList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: Death, ID: {0}", x.DeathID)); } });
            loginWrapper.DiagnoseList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: Diagnose, ID: {0}", x.DiagnoseID)); } });
            loginWrapper.DiagnoseAnimalGenderList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: DiagnoseAnimalGender, ID: {0}", x.DiagnoseAnimalGenderID)); } });
            loginWrapper.DiagnosePreparationList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: DiagnosePreparation, ID: {0}", x.DiagnosePreparationID)); } });
            loginWrapper.FarmPreparationList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: FarmPreparation, ID: {0}", x.FarmPreparationID)); } });
            loginWrapper.HallList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: Hall, ID: {0}", x.HallID)); } });
            loginWrapper.TerminationList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: Termination, ID: {0}", x.TerminationID)); } });
            loginWrapper.TreatmentList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: Treatment, ID: {0}", x.TreatmentID)); } });
            loginWrapper.TreatmentOutcomeList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: TreatmentOutcome, ID: {0}", x.TreatmentOutcomeID)); } });
            loginWrapper.TaskList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: FarmTask, ID: {0}", x.TaskID)); } });
            loginWrapper.UserList.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: User, ID: {0}", x.UserID)); } });

            foreach (Treatment treatment in loginWrapper.TreatmentList)
            {
                treatment.TreatmentSteps.ForEach(x => { try { this.Db.InsertOrReplace(x); } catch (Exception) { errors.Add(string.Format("Type: TreatmentStep, ID: {0}", x.TreatmentStepID)); } });
            }

            return errors;
        }
    }
}
