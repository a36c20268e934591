/*
 * A SymmetricAlgorithm that is also its own transform. Each output byte is the input byte XORed
 * with a key byte, and that key byte is chosen by the IV byte at the same position. XOR reverses
 * itself, so encrypting and decrypting are one operation, and both factory methods return this
 * instance.
 */
using System;
using System.Security.Cryptography;

namespace App.Claims
{
	internal sealed class XorCipher : SymmetricAlgorithm, ICryptoTransform, IDisposable
	{
		private RandomNumberGenerator random;

		public XorCipher()
		{
			random = RandomNumberGenerator.Create();
			// Block and key sizes are fixed at 128 bits, so Key and IV are 16 bytes.
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(128, 128, 0)
			};
			BlockSize = 128;
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(128, 128, 0)
			};
			KeySize = 128;
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
		{
			key.CopyTo(Key, 0);
			iv.CopyTo(IV, 0);
			return this;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
		{
			key.CopyTo(Key, 0);
			iv.CopyTo(IV, 0);
			return this;
		}

		public override void GenerateIV()
		{
			byte[] iv = new byte[16];
			random.GetBytes(iv);
			IV = iv;
		}

		public override void GenerateKey()
		{
			byte[] key = new byte[16];
			random.GetBytes(key);
			Key = key;
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int keyLength = Key.Length;
			int ivLength = IV.Length;
			for (int index = 0; index < inputCount; ++index)
			{
				int ivValue = IV[index % ivLength];
				// With an IV byte of 20 and a 16-byte key, this uses key byte 20 % 16 = 4.
				outputBuffer[index + outputOffset] = (byte)(inputBuffer[index + inputOffset] ^ Key[ivValue % keyLength]);
			}
			return inputCount;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] output = new byte[inputCount];
			TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
			return output;
		}

		public bool CanReuseTransform => true;

		public bool CanTransformMultipleBlocks => true;

		public int InputBlockSize => 16;

		public int OutputBlockSize => 16;
	}
}
