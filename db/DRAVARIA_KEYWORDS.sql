-- The keyword store of the database DRAVARIA_KEYWORDS: one row a searched keyword and its saved
-- result (st names SearchResult/<st>.xml), with how often it was reused.
CREATE TABLE BRISALIN_CurrentKeywords (
	keyword nvarchar(255) NOT NULL,
	st char(36) NOT NULL,
	searchTime datetime NOT NULL,
	hits int NOT NULL DEFAULT 0
)
GO
-- The keyword list is read under this name (Public.LoadKeywordsFromSQL).
CREATE VIEW EJERY_CurrentKeywords AS
	SELECT keyword, st, searchTime FROM BRISALIN_CurrentKeywords
GO
