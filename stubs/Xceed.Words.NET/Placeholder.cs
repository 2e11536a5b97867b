// Xceed.Words.NET: types are added as the project calls them.
