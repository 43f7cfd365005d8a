/*
 * Reads embedded manifest resources from a single assembly, as a stream, bytes, text, a GDI+ image
 * or a frozen WPF bitmap. Each instance method forwards to the static overload, passing the
 * assembly given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace RalneRa.Apps
{
	public class ResourceReader
	{
		readonly Assembly assembly;

		public ResourceReader(Assembly assembly)
		{
			this.assembly = assembly;
		}
		public IEnumerable<string> GetResourceNames() => GetResourceNames(assembly);
		public Stream ReadAsStream(string name) => ReadAsStream(name, assembly);
		public byte[] ReadAsBytes(string name) => ReadAsBytes(name, assembly);
		public string ReadAsString(string name) => ReadAsString(name, assembly);
		public Image ReadAsImage(string name) => ReadAsImage(name, assembly);
		public BitmapImage ReadAsBitmapWPF(string name) => ReadAsBitmapWPF(name, assembly);

		public static IEnumerable<string> GetResourceNames(Assembly assembly) => assembly.GetManifestResourceNames();

		public static Stream ReadAsStream(string name, Assembly assembly) => assembly.GetManifestResourceStream(name);

		/// <summary>
		/// A missing name gives a null stream, so CopyTo throws. The licensing factory catches this
		/// for its logo.
		/// </summary>
		public static byte[] ReadAsBytes(string name, Assembly assembly)
		{
			using (var src = ReadAsStream(name, assembly))
			using (var mem = new MemoryStream())
			{
				src.CopyTo(mem);
				return mem.ToArray();
			}
		}

		public static string ReadAsString(string name, Assembly assembly)
		{
			using (var reader = new StreamReader(ReadAsStream(name, assembly)))
			{
				return reader.ReadToEnd();
			}
		}

		public static Image ReadAsImage(string name, Assembly assembly)
		{
			using (var str = ReadAsStream(name, assembly))
			{
				// Not disposed, because Image.FromStream needs the stream to stay open for the
				// image's lifetime.
				var mem = new MemoryStream();
				str.CopyTo(mem);
				return Image.FromStream(mem);
			}
		}

		public static BitmapImage ReadAsBitmapWPF(string name, Assembly assembly)
		{
			using (var str = ReadAsStream(name, assembly))
			{
				var bitmap = new BitmapImage();
				bitmap.BeginInit();
				bitmap.StreamSource = str;
				// OnLoad decodes the pixels during EndInit, so the resource stream can be disposed
				// afterwards. Freeze makes the bitmap usable across threads.
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.EndInit();
				bitmap.Freeze();
				return bitmap;
			}
		}
	}
}
