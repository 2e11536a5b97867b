/*
 * Adds encrypted XML persistence to derived settings types. Objects go through XmlSerializer and
 * are either written to a file through an AES CryptoStream, or turned into UTF-8 text and passed
 * to CryptoUtils.EncryptString. Each load method reverses its matching save path. Both AES paths
 * get their key and IV from SetDefaultKeyIV, so saving and loading share that setup.
 */
using AppContext.Encrypt;
using Common;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AppContext {
	/// <summary>
	/// 定义用于将对象加密后再序列化为 XmlSerialize 的方法的抽象基类。
	/// </summary>
	public abstract class XmlSerialize : XmlSerializeBase {
		#region 方法

		/// <summary>
		/// 将对象序列化为 Xml 并加密后保存到文件，文件路径由 FilePath 指定。
		/// </summary>
		public void SaveCrypto() {
			// Relies on FilePath having been set, for example by LoadCrypto; save checks it with
			// AssertNotNullOrEmpty.
			SaveAsCrypto(FilePath);
		}

		/// <summary>
		/// 将对象序列化为 Xml 并加密后保存到文件，文件路径由 filePath 指定。
		/// </summary>
		/// <param name="filePath"></param>
		public void SaveAsCrypto(string filePath) {
			save(this, filePath);
		}

		private static void save<T>(T obj, string filePath) where T : XmlSerialize {
			obj.AssertNotNull(nameof(obj));
			filePath.AssertNotNullOrEmpty(nameof(filePath));

			var xmlSettings = new XmlWriterSettings {
				OmitXmlDeclaration = false,     //保留 xml 声明头
				DoNotEscapeUriAttributes = false,
				Indent = true
			};

			var aes = new AesManaged();
			aes.SetDefaultKeyIV();
			ICryptoTransform encryptor = aes.CreateEncryptor();
			// File.Create truncates an existing file, so earlier content is replaced, not appended
			// to.
			using (var fs = File.Create(filePath))
			using (var cs = new CryptoStream(fs, encryptor, CryptoStreamMode.Write))
			using (var xw = XmlWriter.Create(cs, xmlSettings)) {
				// Serializing with the runtime type keeps members of derived types; LoadCrypto
				// uses typeof(T), so a loader should name the concrete type that was saved.
				var xs = new XmlSerializer(obj.GetType());
				xs.Serialize(xw, obj);
				// Flushing pushes buffered XML into the CryptoStream before the usings close;
				// disposing the CryptoStream then writes the final padded block.
				xw.Flush();
			}
		}

		/// <summary>
		/// 从文件加密导入反序列化为对象，文件路径由参数 filePath 指定。
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="filePath"></param>
		/// <returns></returns>
		protected static T LoadCrypto<T>(string filePath) where T : XmlSerialize {
			if (!File.Exists(filePath)) {
				throw new FileNotFoundException("文件不存在。", filePath);
			}

			var aes = new AesManaged();
			aes.SetDefaultKeyIV();
			ICryptoTransform decryptor = aes.CreateDecryptor();

			T obj = null;
			using (var fileStream = File.OpenRead(filePath))
			using (var cs = new CryptoStream(fileStream, decryptor, CryptoStreamMode.Read)) {
				var ser = new XmlSerializer(typeof(T));
				obj = ser.Deserialize(cs) as T;
			}
			// Storing the source path lets a later SaveCrypto write back to the file it was loaded
			// from.
			obj.FilePath = filePath;

			return obj;
		}

		/// <summary>
		/// 将自己序列化为字符串返回。
		/// </summary>
		/// <returns></returns>
		public string SaveToStringCrypto() {
			return save(this);
		}

		private static string save<T>(T obj) where T : XmlSerialize {
			obj.AssertNotNull(nameof(obj));

			var xmlSettings = new XmlWriterSettings {
				OmitXmlDeclaration = false,     //保留 xml 声明头
				DoNotEscapeUriAttributes = false,
				Indent = true
			};

			var aes = new AesManaged();
			aes.SetDefaultKeyIV();
			ICryptoTransform encryptor = aes.CreateEncryptor();
			byte[] buffer = null;
			using (var ms = new MemoryStream())
			using (var xw = XmlWriter.Create(ms, xmlSettings)) {
				var xs = new XmlSerializer(obj.GetType());
				xs.Serialize(xw, obj);
				xw.Flush();
				ms.Flush();
				buffer = ms.ToArray();
			}

			// This string path encrypts the XML text through CryptoUtils, not through the AES
			// stream used for files.
			string xml = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
			return CryptoUtils.EncryptString(xml);
		}

		/// <summary>
		/// 从加密字符串导入到对象。
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="content"></param>
		/// <returns></returns>
		protected static T LoadFromStringCrypto<T>(string content) where T : XmlSerialize {
			content.AssertNotNullOrEmpty(nameof(content));

			string xml = CryptoUtils.DecryptString(content);
			// The decrypted text is turned back into UTF-8 bytes so XmlSerializer can read it from
			// a stream, mirroring the decode done in the string save.
			byte[] buffer = Encoding.UTF8.GetBytes(xml);

			T obj = null;
			using (var fileStream = new MemoryStream(buffer)) {
				var ser = new XmlSerializer(typeof(T));
				obj = ser.Deserialize(fileStream) as T;
			}
			return obj;
		}

		#endregion
	}
}
