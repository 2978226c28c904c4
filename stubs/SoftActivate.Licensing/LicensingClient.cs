// Stand-in for SoftActivate.Licensing, written from DALLETRA's caller: checks an activation and
// acquires one from the activation server. It stands for a licence server that always refuses: no
// activation is valid and every acquisition is rejected.
using System;
using System.Net;

namespace SoftActivate.Licensing
{
    public enum LICENSE_STATUS
    {
        EXPIRED_LICENSE,
        ACQUIRING_FAILED,
        INVALID_LICENSE
    }

    public class LicensingClient
    {
        private LICENSE_STATUS m_status = LICENSE_STATUS.INVALID_LICENSE;

        /// <summary>
        /// For checking an existing activation.
        /// </summary>
        public LicensingClient(KeyTemplate template, string key, byte[] validationData, string hardwareId, string activationKey)
        {
            HardwareId = hardwareId;
            ActivationKey = activationKey;
        }

        /// <summary>
        /// For activating online.
        /// </summary>
        public LicensingClient(string activationServerUrl, KeyTemplate template, string key, byte[] validationData, int productId)
        {
        }

        public string HardwareId { get; private set; }

        public string ActivationKey { get; private set; }

        public LICENSE_STATUS LicenseStatus
        {
            get { return m_status; }
        }

        public DateTime? LicenseExpirationDate
        {
            get { return null; }
        }

        /// <summary>
        /// Always false: the stand-in accepts no activation.
        /// </summary>
        public bool IsLicenseValid()
        {
            m_status = LICENSE_STATUS.INVALID_LICENSE;
            return false;
        }

        /// <summary>
        /// Always rejected, the way an activation server rejects a request.
        /// </summary>
        public void AcquireLicense()
        {
            m_status = LICENSE_STATUS.ACQUIRING_FAILED;
            throw new WebException("The activation server refused the licence.", WebExceptionStatus.ProtocolError);
        }
    }
}
