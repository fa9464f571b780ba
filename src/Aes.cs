using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 컨텐츠에서 사용하는 Aes 암호화 동작 클래스
/// </summary>
public class Aes
{
    private const string DefaultKey = "PLACEHOLDER_AES_KEY";
    private const string Salt = "PLACEHOLDER_AES_SALT";

    public static byte[] DefaultKeyBytes = null;
    public static byte[] SaltBytes;

    /// <summary>
    /// 디폴트 키 정보
    /// </summary>
    /// <returns>디폴트 키 정보</returns>
    public static byte[] getDefaultKey()
    {
        if (DefaultKeyBytes != null)
            return DefaultKeyBytes;

        DefaultKeyBytes = Encoding.UTF8.GetBytes(DefaultKey);
        return DefaultKeyBytes;
    }

    /// <summary>
    /// 디폴트 Salt 정보
    /// </summary>
    /// <returns>디폴트 Salt 정보</returns>
    public static byte[] getSalt()
    {
        if (SaltBytes != null)
            return SaltBytes;

        SaltBytes = Encoding.UTF8.GetBytes(Salt);
        return SaltBytes;
    }

    /// <summary>
    /// 키생성된 RijndaelManaged 클래스 정보를 생성
    /// </summary>
    /// <returns>RijndaelManaged 정보</returns>
    static RijndaelManaged NewRijndaelManaged()
    {
        Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(DefaultKey, getSalt());

        RijndaelManaged rijndaelManaged = new RijndaelManaged()
        {
            Mode = CipherMode.CBC,
            Padding = PaddingMode.PKCS7,
            KeySize = 128,
            BlockSize = 128
        };

        rijndaelManaged.Key = rfc.GetBytes(rijndaelManaged.KeySize / 8);
        rijndaelManaged.IV = rfc.GetBytes(rijndaelManaged.BlockSize / 8);

        return rijndaelManaged;
    }

    /// <summary>
    /// 대칭키 암호화 사용 방식
    /// </summary>
    public enum Type
    {
        None,       // 사용 안함
        Default,    // 암호화 (base64 적용) 이후 헤더에 타임스탬프와 해쉬코드 값을 넣어준다.
        Simple,     // 암호화 이후 별도의 작업없이 넘겨준다.
    }

	/// <summary>
	/// 지정된 텍스트를 암호화 사용법에 맞추어 암호화 및 base64 인코딩, 해쉬코드 추가 작업을 진행한다.
	/// </summary>
	/// <param name="textToEncrypt"> 암호화할 원문텍스트</param>
	/// <returns>생성된 암호화 문자열</returns>
	public static byte[] Encrypt(byte[] textToEncrypt, Type type)
	{
		if (type == Type.None)
		{
			return textToEncrypt;
		}

		var rijndaelManaged = NewRijndaelManaged();

		var transform = rijndaelManaged.CreateEncryptor();
		var inputBuffer = textToEncrypt;
		var baseBuffer = transform.TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);

		byte[] result = null;

		using (var stream = new MemoryStream())
		{
			using (var crypStream = new CryptoStream(stream, transform, CryptoStreamMode.Write))
			{
				var inputBytes = textToEncrypt;
				crypStream.Write(inputBytes, 0, inputBytes.Length);
			}

			result = stream.ToArray();
		}

		if (type == Type.Default)
		{
			var sha = SHA256.Create();
			var timeStamp = Timef.timestamp.ToString();
			var base64 = Convert.ToBase64String(baseBuffer);
			var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(base64 + Salt + timeStamp));
			var header = timeStamp + ":" + base64 + ":" + ByteToString(hash);
			baseBuffer = Encoding.UTF8.GetBytes(header);
		}

		return baseBuffer;
	}

	/// <summary>
	/// 특정 바이트배열을 문자열 값으로 변환하여 리턴하는 기능을 한다.
	/// </summary>
	/// <param name="bytes">변환하고자 하는 바이트 배열</param>
	/// <returns>문자열로 치환된 결과 정보</returns>
	public static string ByteToString(byte[] bytes)
	{
		var builder = new StringBuilder();
		for (int i = 0; i < bytes.Length; i++)
		{
			builder.Append(bytes[i].ToString("x2"));
		}

		return builder.ToString();
	}

	/// <summary>
	/// 지정된 바이트배열을 규칙에 맞추어서 base64 디코딩 및 복호화를 수행한다.
	/// </summary>
	/// <param name="textToDecrypt"> 복호화를 수행할 base64 바이트배열</param>
	/// <param name="type">복호화 수행 방법</param>
	/// <param name="decryptResult">복호화가 정상적으로 완료된 경우 true와 함께 복호화된 바이트배열이 리턴된다.</param>
	/// <returns>문제가 없거나 사용하지 않는 경우 true, 문제가 발생한 경우는 false와 함께 원본 바이트 배열이 리턴된다.</returns>
	public static bool Decrypt(byte[] textToDecrypt, Type type, out byte[] decryptResult)
	{
		if (type == Type.None)
		{
			decryptResult = textToDecrypt;
			return true;
		}

		byte[] decBytes = null;

		switch (type)
		{
			case Type.Simple:
				decBytes = textToDecrypt;
				break;

			case Type.Default:
				string header = Encoding.UTF8.GetString(textToDecrypt);
				var headers = header.Split(':');
				if (headers.Length > 2)
				{
					string timestamp = headers[0];
					var sha = SHA256.Create();
					var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(headers[1] + Salt + timestamp));
					if (headers[2] == ByteToString(hash))
					{
						decBytes = Convert.FromBase64String(headers[1]);
					}
				}

				break;
		}

		if (decBytes == null)
		{
			decryptResult = textToDecrypt;
			return false;
		}

		var rijndaelManaged = NewRijndaelManaged();
		var transform = rijndaelManaged.CreateDecryptor();
		decryptResult = transform.TransformFinalBlock(decBytes, 0, decBytes.Length);
		return true;
	}
}
