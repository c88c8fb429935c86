namespace SELDAREX_Database
{
    using System;
    using System.Linq;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Reads, saves and deletes the stored entities; each call uses a context of its own, so
    /// nothing read is tracked.
    /// </summary>
    public class CDatabase
    {
        private readonly string connectionString;

        /// <summary>
        /// Opens the database and creates its schema when the file is new.
        /// </summary>
        /// <param name="connectionString">The SQLite connection string.</param>
        public CDatabase(string connectionString)
        {
            this.connectionString = connectionString;
            using (var db = new CDatabaseContext(connectionString))
            {
                db.Database.EnsureCreated();
            }
        }

        public IQueryable<T> Queryable<T>() where T : CEntity
        {
            return new CDatabaseContext(this.connectionString).Set<T>().AsNoTracking();
        }

        /// <summary>
        /// Inserts the row with a new guid when its Guid is empty, else inserts or updates it
        /// under that guid.
        /// </summary>
        /// <param name="item">The row.</param>
        /// <returns>The saved row, or the error in ErrorMessage.</returns>
        public CResult<T> Save<T>(T item) where T : CEntity
        {
            var result = new CResult<T>();
            try
            {
                using (var db = new CDatabaseContext(this.connectionString))
                {
                    if (string.IsNullOrEmpty(item.Guid))
                    {
                        item.Guid = Guid.NewGuid().ToString();
                        db.Add(item);
                    }
                    else if (db.Set<T>().Any(e => e.Guid == item.Guid))
                    {
                        db.Update(item);
                    }
                    else
                    {
                        db.Add(item);
                    }
                    db.SaveChanges();
                }
                result.Result = item;
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes the rows with the given guids.
        /// </summary>
        /// <param name="guids">The guids of the rows.</param>
        /// <param name="batchSize">The most guids deleted by one statement.</param>
        /// <returns>Delete Result.</returns>
        public CResult Delete<T>(string[] guids, int batchSize) where T : CEntity
        {
            var result = new CResult();
            try
            {
                using (var db = new CDatabaseContext(this.connectionString))
                {
                    foreach (string[] batch in guids.Chunk(batchSize))
                    {
                        db.Set<T>().Where(e => batch.Contains(e.Guid)).ExecuteDelete();
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }
    }
}
