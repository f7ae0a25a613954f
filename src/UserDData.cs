/// <summary>
/// RSA key pairs as XML strings (RSACryptoServiceProvider.FromXmlString). GP11 (public) writes the
/// saves and achievements and GP12 (private) reads them; GP21 (public) encrypts the game data and
/// GP22 (private) reads it.
/// </summary>
public static class UserDData
{
	/// <summary>
	/// The public half of the first pair: it holds only Modulus and Exponent, so a provider loaded
	/// from it with FromXmlString can encrypt but not decrypt.
	/// </summary>
	public static string GP11()
	{
		return "<RSAKeyValue><Modulus>mlS70NGcnm7YTjaPJtTv8J4bTsgNUVUtvZzixB8+4rxSNntUg+0M9pb7U20n7bqWdW7Uu7lr5ToIZSRLwNSPm8OZ4aRCVB2/yXUqgRVNkaQEmbvIw9nYpVjfpbLh4zsHM9WBCtYywP0W9Su0zws/iq9pfJELgVtRHLZ199zENDc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
	}

	/// <summary>
	/// Same Modulus and Exponent as GP11, plus the private parameters P, Q, DP, DQ, InverseQ and D,
	/// so it decrypts what GP11's key encrypted; change the two together, or data written with the
	/// old public key can no longer be read.
	/// </summary>
	public static string GP12()
	{
		return "<RSAKeyValue><Modulus>mlS70NGcnm7YTjaPJtTv8J4bTsgNUVUtvZzixB8+4rxSNntUg+0M9pb7U20n7bqWdW7Uu7lr5ToIZSRLwNSPm8OZ4aRCVB2/yXUqgRVNkaQEmbvIw9nYpVjfpbLh4zsHM9WBCtYywP0W9Su0zws/iq9pfJELgVtRHLZ199zENDc=</Modulus><Exponent>AQAB</Exponent><P>1FTdbT5OzFVrozh4CAECesHIbAKRKdQHuMH+ilnAoG3ll8jbXBxQFPQfN8tCLe+Mmn9ib0AN2TvmYdANztzOlw==</P><Q>uhIskjyHFDfc/I6LAMO6QEcjVPYgFBxGd23HyptTQq+V2Q9KVe2TtCb6u0lKW5oR7EunOsKxRDtLimNy0zAbYQ==</Q><DP>JrkTaMjkNf+eEbZKrasBeMG+e3Q8ZRR2FAvNEA4uQxPHu1a2KqY/NJMQ3mwDNb1qNwLkQMW9wNBbw5rd6cv7IQ==</DP><DQ>eOF1s0s/NhNUrX6tL0H4remJOpjrHiWAYfYf5bAi1x/a6bjVQh2l51OrcCCc/gWJv0kmyzXQk9MxsCYLYsfOAQ==</DQ><InverseQ>kukOSwNG0+xochdqjAhjX+vM6IaAuQ4ri2KjGSPcpIl7slFgb9DV1Zq8MciXFHmEHGEZeRhNvojYMwpSh/J9qg==</InverseQ><D>PksXaElDU3vgWWmSTJVEqDXZRepf3cVo6hEqQwlto61p7c3IJlwHkH0OwvTbWgyncI0k1wUX9PWAr/p/jTz/Hbp9ZCeB0oW3HeOD/jvm+zFzbR1A4VIG7S9iFeHelS6iCyiuN5dp2yeBcFIh9dZPbRxUIIL6uRSoIiozu9Z6Z0E=</D></RSAKeyValue>";
	}

	/// <summary>
	/// Public half of the second pair; its modulus differs from GP11's, so game data and saves are
	/// encrypted under separate keys.
	/// </summary>
	public static string GP21()
	{
		return "<RSAKeyValue><Modulus>u/TGMtDJ3Wm7bsJe+vPMummS7YmJPLpyMA/lA5AypB/QI/QlmeW8PRP0vGVaoi/gCRCdo/sY6S0NPx5VvZCpapQ64Faf9kGO0Atg588At+5kP2iKEnVvrdhARKn1qLTw/2V1122p4+mOd6GQpb+8e4rqAAqCBD6eYYQwHcemuRE=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
	}

	/// <summary>
	/// Private half matching GP21 by modulus and exponent; loaded with FromXmlString it gives a
	/// provider that can decrypt the game data, and its public part equals GP21.
	/// </summary>
	public static string GP22()
	{
		return "<RSAKeyValue><Modulus>u/TGMtDJ3Wm7bsJe+vPMummS7YmJPLpyMA/lA5AypB/QI/QlmeW8PRP0vGVaoi/gCRCdo/sY6S0NPx5VvZCpapQ64Faf9kGO0Atg588At+5kP2iKEnVvrdhARKn1qLTw/2V1122p4+mOd6GQpb+8e4rqAAqCBD6eYYQwHcemuRE=</Modulus><Exponent>AQAB</Exponent><P>9ynC4KlZtJa3PLz0nt5bxN9ijOPkNGt6evvqUBNebestpM1Jil7zw9NO7PWoWSkHVlN49XgYHuNpLlJxUG1fnw==</P><Q>wq0aM2cTrXamgKveK6MGNkr9eYMoK2P6fAltZcaoLzrNLfyQnmQyIFkFVlZjCHbXaLluJYDCXC6Ripopz5JpTw==</Q><DP>WObvjsm7V4aisDkzL/XBQoYrN4w9KFHEg3obZOQiohzmlRG2MwxGWBiomfkerbthRT7PElQ5MNsRmTTUR16f9w==</DP><DQ>Lo2mjlQ/6GNPPcXbwyOhAKq+Iqiymm22IKNAfe4bme+90Rlsm/Pp6MJg/Fx8IjIJIQn2xREdaV3ZgAONrA2fEQ==</DQ><InverseQ>eOZ/9Sb/Qg0Gk2r/M6YnJ3m/hunuWH08yJMhp85gkYxEFzqg5u/WWh8fIcqxHy4oqehjtC+q2JO1u5A6c+MwAQ==</InverseQ><D>sIWMd0EbtTSN8dHevjWmexSYBzr6huxcPcNPxG7zAK1YH8w2XDkk9v/9A8r0ugnYkOroAo/ar3O+Ux88S1LHqFAjSeSDRXsT6bRMYADfTmumWKOkXRyGY6U0YEJKiYtrAhp2KOFDDAemSa1JJOlqWeAlADxHR8/91rTj7Jtj73k=</D></RSAKeyValue>";
	}
}
