/*
 * Ties the licensing manager to this product. It supplies the product id, a folder under roaming
 * AppData for licence storage and an RSA key in XML form to the base constructor. It hands the
 * injected QSActivationVM to the base class as its licensing UI. RalneRaProductId is also read by
 * ActivationUI when it builds its clipboard JSON.
 */
using System;
using System.IO;
using Torbenex;
using Torbenex.Client;
using Torbenex.Client.LicenseSource;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using Thingie.WPF;
using static Torbenex.Feature;

namespace RalneRa.Licensing
{
    public class QSLicenser : LicenseManager
    {
        public static readonly string ProductName = "RalneRa";

        /// <summary>
        /// The version comes from the assembly that defines AsyncHelper, not from the assembly
        /// containing this class.
        /// </summary>
        public static readonly Version ProductVersion = typeof(AsyncHelper).Assembly.GetName().Version;
        public static readonly Guid RalneRaProductId = new Guid("00000000-0000-0000-0000-000000000000");


        private readonly QSActivationVM vm;
        public QSLicenser(QSActivationVM vm) : base(RalneRaProductId, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalneRa2", "Licensing"), "<RSAKeyValue><Modulus>1ou5ts0yPBrZLwoehnZ0cnScg6nU5fCEugnzaVBORxNqd3QcbXcffY1FQtyjic/r5JhntHL5BKQphyIe2KrDQJuaieCf61SqokWrs8ZDzA4uu7+Wu+ThMcBAMbM9VE98Awlx4Lxu7VITKNBFW5bYcNlgq+lYFD3u5CSYrN4d8+SjVNEJQuG5mouoxZZfojmLSDUytRZUFVJhEYYUbQyLNyuSY1A3hGeEeSYcA88qObV+w70gEIo+Rj5LNgZUl7C4wjq3GIYUkgLRABWnO52cg3rGTEP9agPG/o5z4reC8Ysse23x5jsgWLZI6zku+77dk9tmJDVR9VatFc/N8vDgKQ==</Modulus><Exponent>AQAB</Exponent><P></P><Q></Q><DP></DP><DQ></DQ><InverseQ></InverseQ><D></D></RSAKeyValue>")
        {
            this.vm = vm;
        }

        /// <summary>
        /// Returns the same view-model instance on every call rather than building a new one.
        /// </summary>
        protected override ILicensingUI CreateLicensingUI()
        {
            return vm;
        }


    }
}
