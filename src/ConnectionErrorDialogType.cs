namespace LORBEVIA
{
	public enum ConnectionErrorDialogType
	{
		None,
		OkReboot,//OK→再起動
		OkClose,//OK→終了
		OkRetry,//OK→再試行
		OkRetry_CloseClose,//OK→再試行、Retry→終了、Close→終了
	}
}
