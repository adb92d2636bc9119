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

		public void SetByFileSize(long fileSize)
		{
			bool flag = fileSize > this.PatchNum * this.PatchSize;
			if (flag)
			{
				bool flag2 = fileSize % this.PatchNum == 0L;
				if (flag2)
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
