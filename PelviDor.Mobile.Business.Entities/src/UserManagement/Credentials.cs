using System;
using System.Security.Cryptography;
using System.Text;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// A user allowed to sign in on the device; the user name is the reference record id.
    /// </summary>
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Profile { get; set; }
        public DateTime ValidUntil { get; set; }
        public string PointCornerType { get; set; }
        public string PointCornerCode { get; set; }
        public string PointCornerRootType { get; set; }
        public string PointCornerRootCode { get; set; }
        public string Names { get; set; }
        public string FiscalIdType { get; set; }
        public string FiscalId { get; set; }
        public string Phone { get; set; }
        public string VehicleType { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }

        private string _passwordHash;

        /// <summary>
        /// SHA-256 of Password as hex unless a hash was set, so the stored credentials and the ones
        /// typed at login compare by hash; no password gives no hash.
        /// </summary>
        public string PasswordHash
        {
            get
            {
                if (_passwordHash != null || Password == null)
                    return _passwordHash;

                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Password));
                    return BitConverter.ToString(hash).Replace("-", string.Empty);
                }
            }
            set { _passwordHash = value; }
        }

        /// <summary>
        /// Set when these credentials must not be used to sign in.
        /// </summary>
        public bool InvalidCredentials { get; set; }

        /// <summary>
        /// The user works at an assigned point corner (its type and code are set).
        /// </summary>
        public bool HasPointCorner => !string.IsNullOrEmpty(PointCornerType) && !string.IsNullOrEmpty(PointCornerCode);

        /// <summary>
        /// Format: Password|Profile|ValidUntil|PointCornerType|PointCornerCode|PointCornerRootType|
        /// PointCornerRootCode|Names|FiscalIdType|FiscalId|Phone|VehicleType. Null or empty input
        /// leaves the object unchanged.
        /// </summary>
        public void Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var fields = new ReferenceTextFields(text);
            Password = fields.Text(0);
            Profile = fields.Text(1);
            ValidUntil = fields.Date(2);
            PointCornerType = fields.Text(3);
            PointCornerCode = fields.Text(4);
            PointCornerRootType = fields.Text(5);
            PointCornerRootCode = fields.Text(6);
            Names = fields.Text(7);
            FiscalIdType = fields.Text(8);
            FiscalId = fields.Text(9);
            Phone = fields.Text(10);
            VehicleType = fields.Text(11);
        }
    }
}
