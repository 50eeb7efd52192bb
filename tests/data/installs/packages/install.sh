# Installs a test package: install.sh RC NAME marks NAME installed, then exits with RC.
echo installed > $2.flag
exit $1
