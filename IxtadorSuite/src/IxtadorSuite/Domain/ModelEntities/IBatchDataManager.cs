/*
 * Contract for loading, holding and deleting batch test batteries keyed by string, with observable
 * column collections split into assigned and unassigned, and an event that hands subscribers a
 * battery dictionary.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
	public interface IBatchDataManager
	{
		Dictionary<string, TestBattery<Test>> BatchTestBatteries { get; }

		bool HasBatchData { get; }

		ObservableCollection<BatchDataGridViewColumn> AssignedColumns { get; }
		ObservableCollection<BatchDataGridViewColumn> UnassignedColumns { get; }

		void LoadBatchData();
		void DeleteBatchData(string testName);

		event Action<Dictionary<string, TestBattery<Test>>> BatchTestBatteryAdded;
	}
}
