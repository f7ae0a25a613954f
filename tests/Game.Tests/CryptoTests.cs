/*
 * Round-trips text through Crypto.Encrypt and Decrypt with one RSA key pair, and expects a
 * different key pair's private key to fail.
 */
using System;
using System.Security.Cryptography;
using Xunit;

public class CryptoTests
{
	[Fact]
	public void TextSealedWithPublicKeyOpensOnlyWithItsPrivateKey()
	{
		var rsa = new RSACryptoServiceProvider(1024);
		// Quotes and non-ASCII letters check that every character survives the round trip.
		string text = "<UserData coins=\"120\">\u00e9t\u00e9</UserData>";
		byte[] sealedText = Crypto.Encrypt(text, rsa.ToXmlString(false));
		Assert.Equal(8 + 128 + 32 + 64, sealedText.Length);
		Assert.Equal(text, Crypto.Decrypt(sealedText, rsa.ToXmlString(true)));
		Assert.ThrowsAny<Exception>(() => Crypto.Decrypt(sealedText, new RSACryptoServiceProvider(1024).ToXmlString(true)));
	}
}
