/*
 * Parses the JSON a script callback sends when an undo or redo finishes, then forwards the result
 * to the configuration manager from the finally block. If parsing fails partway, that call still
 * runs with whatever was read and defaults for the rest: id 0, an undefined rollback type and a
 * failed result.
 */
using System;
using Newtonsoft.Json;

namespace Zensania.SOLVETRA.PCS
{
	internal partial class JSCallbackToCS
	{
		private sealed partial class UndoRedoCompletedCallback
		{
			internal string callbackData, documentState; internal JSCallbackToCS owner;
			internal void Run()
			{
				ApiCallResult apiCallResult = ApiCallResult.Failed;
				string id = "0";
				string metricsTransactionId = null;
				string metricsGroupID = null;
				string metricsMainAction = null;
				string metricsAction = null;
				MetricsInformation metricsInfo = null;
                var rollbackType = RollbackActionType.Undefined;
				try
				{
					dynamic obj = JsonConvert.DeserializeObject<object>(callbackData);
					if (obj != null)
					{
						id = obj.transactionId.ToString();
						if (obj.transactionIdMetrics != null)
						{
							metricsTransactionId = obj.transactionIdMetrics.ToString();
						}
						if (obj.groupId != null)
						{
							metricsGroupID = obj.groupId.ToString();
						}
						if (obj.mainAction != null)
						{
							metricsMainAction = obj.mainAction.ToString();
						}
						if (obj.action != null)
						{
							metricsAction = obj.action.ToString();
						}
						// A missing type throws here, and the catch then marks the call failed
						// while keeping the id already read.
						rollbackType = (RollbackActionType)Convert.ToInt32(obj.type.ToString());
						// An absent result counts as 1.
						var resultValue = obj.result ?? "1";
						apiCallResult = (ApiCallResult)Convert.ToInt32(resultValue.ToString());
					}
					else
					{
						owner._mPCSCtrl.Logger.WriteLine(LogStatus.Error, "The undo-redo unique ID cannot be retrieved from callback data!", true);
					}
				}
				catch (Exception ex)
				{
					apiCallResult = ApiCallResult.Failed;
					owner._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "notifyUndoRedoCompleted execution failed : " + ex.Message, true);
				}
				finally
				{
					try
					{
						// Metrics need the main action, action and transaction id, and metrics
						// must be enabled; the group id may stay null.
						if (metricsMainAction != null && metricsAction != null && metricsTransactionId != null)
						{
							metricsInfo = owner._mPCSCtrl.MetricsEnabled ? new MetricsInformation(metricsMainAction, metricsAction, metricsTransactionId, metricsGroupID) : null;
						}
						// A non-numeric id throws here and is only logged, so the manager gets no
						// notification.
						owner._mPCSCtrl.ConfigurationManager.OnJSUndoRedoCompleted(Convert.ToUInt32(id), rollbackType, documentState, apiCallResult, metricsInfo);
					}
					catch (Exception ex2)
					{
						owner._mPCSCtrl.Logger.WriteLine(LogStatus.InternalError, "Error notifying configuration manager - " + ex2.Message, true);
					}
				}
			}
		}
	}
}
