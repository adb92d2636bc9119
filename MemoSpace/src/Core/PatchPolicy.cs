/*
 * Chooses how a file is split: at most 10 patches, with patches grown past 102400 bytes only when
 * needed.
 */
namespace MemoSpace.Core
{
	public class PatchPolicy
	{
		public string PatchVer { get; set; }

		public long PatchNum { get; set; }

		public long PatchSize { get; set; }

		public static PatchPolicy Default()
		{
			return new PatchPolicy
			{
				PatchVer = "0",
				PatchNum = 10L,
				PatchSize = 102400L
			};
		}

		/// <summary>
		/// 250000 bytes keeps size 102400 and gives 3 patches; 2000005 bytes gives size 200001 and
		/// 10 patches; an empty file gives 0 patches.
		/// </summary>
		public void SetByFileSize(long fileSize)
		{
			if (fileSize > this.PatchNum * this.PatchSize)
			{
				if (fileSize % this.PatchNum == 0L)
				{
					this.PatchSize = fileSize / this.PatchNum;
				}
				else
				{
					this.PatchSize = fileSize / this.PatchNum + 1L;
				}
			}
			this.PatchNum = ((fileSize % this.PatchSize > 0L) ? (fileSize / this.PatchSize + 1L) : (fileSize / this.PatchSize));
		}
	}
}
